/*
 * Fills one message row: an icon from a sprite dictionary the caller passes in, content and date
 * text, and a "new" tag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class melderia_message : MonoBehaviour
{
    public Image gameIcon;
    public GameObject tagNew;
    public Text topText;
    public Text botText;
    public Button readMess;

    void Start()
    {

    }

    void Update()
    {

    }

    public void SetIcon(string imgName, Dictionary<string, Sprite> dic)
    {
        gameIcon.sprite = dic[imgName];
    }

    public void SetText(string content, string date)
    {
        topText.text = content;
        botText.text = date;
    }

    public void SetTag(bool _new)
    {
        // This method only ever hides the tag and never shows it again, so a reused row keeps the
        // tag off.
        if (!_new)
        {
            tagNew.SetActive(false);
        }
    }
}
