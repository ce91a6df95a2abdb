/*
 * Shows a reward popup with gold and chip amounts and an announcement text. Both buttons destroy
 * the popup, while OnShow and OnHide only switch it on and off.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class melderia_reward : MonoBehaviour
{
    public GameObject popup;
    public GameObject goldGroup;
    public GameObject chipGroup;
    public Text gold;
    public Text chip;
    public Text annouce;
    public Button btnAccept;
    public Button btnClose;

    // Use this for initialization
    void Start()
    {
        popup.SetActive(true);

        btnClose.onClick.AddListener(() =>
        {
            OnClose();
        });
        btnAccept.onClick.AddListener(() =>
        {
            OnClose();
        });
    }

    // Update is called once per frame
    void Update()
    {

    }
    public void OnClose()
    {
        // Unlike OnHide, this removes the popup for good.
        Destroy(this.popup);
    }

    public void OnShow()
    {
        this.popup.SetActive(true);
    }

    public void OnHide()
    {
        this.popup.SetActive(false);
    }


}
