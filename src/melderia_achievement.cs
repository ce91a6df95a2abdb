/*
 * Fills one achievement row: a game icon from the shared ImageSheet, a description, a progress bar
 * with an actual/target label, gold and chip reward amounts, and the button caption. Each setter
 * writes straight into its assigned UI elements on its own, so a caller can fill a row by calling
 * them in any order after creating it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class melderia_achievement : MonoBehaviour
{
    public Image gameIcon;
    public GameObject actualBar;
    public GameObject chipGroup;
    public GameObject goldGroup;
    public Button button;
    public Text content;
    public Text gold;
    public Text chip;
    public Text actualText;
    public Text btnText;
    public Image done;
    public float percent;
    // Use this for initialization

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetIcon(string imgName)
    {
        // The name "icon_lobby_yoker" is redirected to the sprite key "icon_lobby_-1"; every other
        // name is used as the key as it is.
        if (imgName == "icon_lobby_yoker")
        {
            gameIcon.sprite = ImageSheet.instance.gameDics["icon_lobby_-1"];
        }
        else
        {
            gameIcon.sprite = ImageSheet.instance.gameDics[imgName];
        }
    }

    public void SetText(string text)
    {
        content.text = text;
    }

    public void SetPercent(float _percent, float actual, float target)
    {
        // The bar's world position is saved here and written back on the last line, so the resize
        // leaves the bar where it was.
        Vector3 tempPos = actualBar.transform.position;
        percent = _percent;
        // Percent is clamped to the range 0 to 1, and anything below 0.01 counts as 0, so 0.005
        // draws an empty bar.
        if (percent > 1)
        {
            percent = 1;
        }
        else if (percent < 0.01)
        {
            percent = 0; ;
        }
        Vector3 tmpActualBar = actualBar.GetComponent<RectTransform>().sizeDelta;
        // The new width is the current width times percent, for example 400 at 0.25 gives 100. The
        // bar must therefore be at full width when this is called, because a second call scales
        // the already shrunk width.
        actualBar.GetComponent<RectTransform>().sizeDelta = new Vector2((tmpActualBar.x * percent), tmpActualBar.y);
        // The label joins both floats with a slash, for example 3/10.
        actualText.text = actual + "/" + target;
        actualBar.transform.position = tempPos;
    }

    public void SetMoney(int _gold, int _chip)
    {
        gold.text = Ultility.FormatNumber(_gold);
        chip.text = Ultility.FormatNumber(_chip);
        // count is how many of the two rewards are non-zero; a zero amount hides its group.
        int count = 0;
        if (_gold != 0)
        {
            count++;
        }
        else
        {
            goldGroup.SetActive(false);
        }

        if (_chip != 0)
        {
            count++;
        }
        else
        {
            chipGroup.SetActive(false);
        }

        // When exactly one reward is shown, only that group moves 0.25 world units from the chip
        // group's y: chip moves down, gold moves up.
        if (count == 1)
        {
            Vector3 chipGroupPos = chipGroup.transform.position;
            chipGroupPos.y = chipGroupPos.y - 0.25f;
            Vector3 goldGroupPos = chipGroup.transform.position;
            goldGroupPos.y = goldGroupPos.y + 0.25f;
            if (_chip != 0)
            {
                chipGroup.transform.position = chipGroupPos;
            }
            if (_gold != 0)
            {
                goldGroup.transform.position = goldGroupPos;
            }

        }
    }

    public void SetBtnText(string _text)
    {
        btnText.text = _text;
    }
}
