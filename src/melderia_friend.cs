/*
 * Represents one friend entry: a name, an avatar, a selection highlight and on/off status tags,
 * plus the friend's id, currency strings, status and gender.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class melderia_friend : MonoBehaviour
{
    public Button thisButton;
    public GameObject friendSelected;
    public GameObject tagOn;
    public GameObject tagOff;
    public Image avatar;
    public Text displayName;
    public string gold;
    public string chip;
    public int id;
    public string status;
    public int gender;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    public void SetName(string name)
    {
        displayName.text = name;
    }

    public void SetSelected(bool _selected)
    {
        friendSelected.SetActive(_selected);
    }

    public void SetStatus(string _status)
    {
        // Only the exact string "true" shows tagOn; any other value, including null, shows tagOff.
        if (_status == "true")
        {
            tagOn.SetActive(true);
            tagOff.SetActive(false);
        }
        else
        {
            tagOff.SetActive(true);
            tagOn.SetActive(false);
        }
    }
}
