/*
 * Manages a settings popup whose toggles mirror the "sound" and "display" PlayerPrefs keys. Show
 * loads both keys, defaulting to on, and closing the popup saves them back as 1 or 0.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class melderia_setting : MonoBehaviour
{
    public Toggle toggleSound;
    public Toggle togleDisplay;
    public Button buttonClose;
    public _PopupMessage popUp;
    // Use this for initialization
    void Awake()
    {
        buttonClose.onClick.AddListener(() =>
        {
            // Saving runs in the Hide callback, so changes are stored only when the popup is
            // closed.
            popUp.Hide(() =>
            {
                OnSetting();
            }, false);
        });
    }

    public void Show()
    {
        toggleSound.isOn = PlayerPrefs.GetInt("sound", 1) == 1 ? true : false;
        togleDisplay.isOn = PlayerPrefs.GetInt("display", 1) == 1 ? true : false;
        popUp.Show("Cài đặt");
    }

    void OnSetting()
    {
        int sound = 0;
        int display = 0;
        if (toggleSound.isOn)
            sound = 1;
        if (togleDisplay.isOn)
            display = 1;
        PlayerPrefs.SetInt("sound", sound);
        PlayerPrefs.SetInt("display", display);
        PlayerPrefs.Save();
    }
}
