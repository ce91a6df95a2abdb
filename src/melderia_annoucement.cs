/*
 * Builds an announcement popup with one tab button per system message, each showing its title.
 * Clicking a tab shows that message's content and moves a highlight onto the tab. Closing the
 * popup stores the start-up display toggle in PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class melderia_annoucement : MonoBehaviour
{

    public _PopupMessage PopUp;
    public Button ButtonTab;
    public GameObject TabView;
    public Text ContentView;
    public GameObject Hightlight;
    public Toggle ShowAnnouceOnStart;
    public Button ButtonClose;

    void Awake()
    {
        ButtonClose.onClick.AddListener(() =>
        {
            PopUp.Hide(() =>
            {
                // The toggle is read when Hide runs this callback and saved as 1 or 0 under
                // "display", the same key the settings popup reads and writes.
                if (ShowAnnouceOnStart.isOn)
                    PlayerPrefs.SetInt("display", 1);
                else
                    PlayerPrefs.SetInt("display", 0);
                PlayerPrefs.Save();
            }, true);
        });
    }

    public void FillData(List<SystemMessage> data)
    {
        // With no messages the highlight is hidden and no tabs are created.
        if (data.Count < 1)
        {
            Hightlight.SetActive(false);
        }
        Button[] listBtn = new Button[data.Count];
        for (int i = 0; i < data.Count; i++)
        {
            // index is a copy made in each loop pass, so each click handler reads its own message
            // and not the final loop value.
            int index = i;
            listBtn[i] = GameObject.Instantiate(ButtonTab);
            listBtn[i].gameObject.SetActive(true);
            listBtn[i].GetComponentInChildren<Text>().text = data[i].title.ToUpper();
            listBtn[i].onClick.AddListener(() =>
            {
                ContentView.text = data[index].content;
                Vector3 tmpPos = listBtn[index].transform.position;
                Hightlight.transform.position = new Vector3(tmpPos.x, tmpPos.y, tmpPos.z);
                Debug.Log(index + " me");
            });
            // worldPositionStays is false, so the clone takes its place from the tab view's
            // layout.
            listBtn[i].transform.SetParent(TabView.transform, false);
        }
        // The first message's content is shown up front only when its contentDisplayType is TEXT.
        if(data.Count >= 1 && data[0].contentDisplayType == (int)ContenDisplayType.TEXT)
        {
            ContentView.text = data[0].content;
        }
    }
}
