/*
 * Controls a generic popup. On Start it activates the popup and wires the close, reject and accept
 * buttons to destroy it. Setters change the content text, switch to a single-button layout and
 * relabel the buttons. OnHide only deactivates the popup, so it can be shown again, whereas
 * OnClose destroys it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class melderia_popup : MonoBehaviour
{
    public Text text_small;
    public Text text_big;
    public Button background;
    public Button btnClose;
    public Button btnReject;
    public Button btnAccept;
    public GameObject btnAcceptGO;
    public GameObject btnRejectGO;
    public Text btnRejectText;
    public Text btnAcceptText;

    public GameObject popup;
    public GameObject layout_small;
    public GameObject layout_big;
    public GameObject layout_tab;
    public GameObject txtTitle;
    public GameObject panelBig;
    private Text contentText;

    void Start()
    {
        popup.SetActive(true);

        // All three buttons only destroy the popup; any other action must be added by the caller.
        btnClose.onClick.AddListener(() =>
        {
            OnClose();
        });
        btnReject.onClick.AddListener(() =>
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
        Destroy(this.popup);
    }

    public void OnHide()
    {
        this.popup.SetActive(false);
    }

    public void SetText(string _text)
    {
        this.contentText.text = _text;
        Vector3 sizeBox = panelBig.GetComponent<RectTransform>().sizeDelta;
        // The panel height is the text's preferred height divided by 25, so 500 gives 20.
        panelBig.GetComponent<RectTransform>().sizeDelta = new Vector2(sizeBox.x, contentText.preferredHeight / 25);
    }

    public void SetType(string _type)
    {
        // Only "oneButton" changes the layout: accept is hidden and reject is moved to the popup's
        // x.
        if(_type == "oneButton")
        {
            btnAcceptGO.SetActive(false);
            btnRejectText.text = "Đóng";
            Vector3 btnRejectPos = btnReject.transform.position;
            btnReject.transform.position = new Vector3(popup.transform.position.x, btnRejectPos.y,btnRejectPos.z);
        }
    }

    public void SetButtonText(string textReject, string textAccept)
    {
        // A null argument leaves that button's label as it was.
        if(textAccept != null)
        {
            btnAcceptText.text = textAccept;
        }
        if(textReject != null)
        {
            btnRejectText.text = textReject;
        }
    }
}
