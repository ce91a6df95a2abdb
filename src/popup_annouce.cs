/*
 * Shows a tabbed list of system messages fetched from the server. Awake registers a callback on
 * the shared network client and requests announcements. The callback only enqueues the handler,
 * which Update then runs on Unity's main thread. The handler clears the old cells, caches the list
 * for the current tab, grows the content height and creates one cell per message, each wired to a
 * web link or a detail popup. tabHandle reuses a cached list or sends a new request, and
 * isLoadingData blocks tab switches while a request is pending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;

public class popup_annouce : MonoBehaviour
{
    [DllImport("__Internal")]
    private static extern void openWindow(string url);

    public PopUpBehaviourScript pm;
    public GameObject contentAnnouce;
    public GameObject cellButton;
    private Button[] listTabTitle;
    private GameObject[] listTabGroup;
    private GameObject[] listAnnouce;
    private int currentType;
    private List<SystemMessage>[] cacheData;
    private int[] listTypeId;
    private bool isLoadingData;
    /// <summary>
    /// Drained completely on each Update, so queued handlers run in order on the next frame.
    /// </summary>
    public static readonly Queue<Action> ExecuteOnMainThread = new Queue<Action>();

    void Awake()
    {
        cacheData = new List<SystemMessage>[3]; // 3 là số lượng tab
        // Maps tab index to message type id for requests made in tabHandle.
        listTypeId = new int[] { (int)SystemMsgType.ANNOUNCEMENT, (int)SystemMsgType.EVENT, (int)SystemMsgType.GIFT_CODE };
        addListener();
        configRequest d = new configRequest();
        d.type = (int)SystemMsgType.ANNOUNCEMENT;
        // The handler caches the response at cacheData[currentType], so this must be set before
        // the request goes out.
        currentType = (int)SystemMsgType.ANNOUNCEMENT;
        TemplateWarpRequestBuilder.getSystemMessage(d);
        // Stays true until the handler runs, and tabHandle refuses to switch tabs until then.
        isLoadingData = true;
    }

    void Update()
    {
        while (ExecuteOnMainThread.Count > 0)
        {
            ExecuteOnMainThread.Dequeue().Invoke();
        }
    }
    private void addListener()
    {
        // Replaces any handler already on the shared client. removeListener clears it.
        TemplateWarpClient._wc.onGetSystemMessageDone = (status, data) =>
        {
            ExecuteOnMainThread.Enqueue(() => onGetSystemMessageDone(status, data));         
        };
    }

    private void removeListener()
    {
        TemplateWarpClient._wc.onGetSystemMessageDone = null;
    }

    void onGetSystemMessageDone(int resultCode, RootSystemMessage _data)
    {
        // Before rebuilding, the content height is divided by the old cell count to restore
        // one-cell height, then the old cells are destroyed. For example, 400 over 4 cells gives
        // 100.
        if (listAnnouce != null && listAnnouce.Length > 0)
        {
            RectTransform d = (RectTransform)contentAnnouce.GetComponent(typeof(RectTransform));
            d.sizeDelta = new Vector2(d.sizeDelta.x, d.sizeDelta.y / listAnnouce.Length);
            foreach (Transform t in contentAnnouce.transform)
            {
                Destroy(t.gameObject);
            }
            listAnnouce = null;
        }

        // This is cleared before the result check, so a failed request also unlocks the tabs,
        // leaving the list empty.
        isLoadingData = false;
        if (resultCode == (int)ResultCode.SUCCESS)
        {
            List<SystemMessage> data = _data.messages;
            cacheData[currentType] = data;

            // The height grows by the message count: 100 with 5 messages becomes 500. With zero
            // messages the height is unchanged, and the next call skips the reset because the
            // array is empty.
            if (data.Count >= 1)
            {
                RectTransform rectTransformDatas = (RectTransform)contentAnnouce.GetComponent(typeof(RectTransform));
                rectTransformDatas.sizeDelta = new Vector2(rectTransformDatas.sizeDelta.x, rectTransformDatas.sizeDelta.y * data.Count);
            }
            listAnnouce = new GameObject[data.Count];
            for (int i = 0; i < data.Count; i++)
            {
                listAnnouce[i] = Instantiate(cellButton);
                listAnnouce[i].transform.SetParent(contentAnnouce.transform, false);
                UnityEngine.UI.Text[] announceText = listAnnouce[i].GetComponentsInChildren<UnityEngine.UI.Text>();
                // The cell prefab needs at least two Text components: the first takes the title
                // and the second the date.
                announceText[0].text = data[i].title;
                announceText[1].text = data[i].createdDate;
                UnityEngine.UI.Button buttonAnnounce = listAnnouce[i].GetComponentInChildren<UnityEngine.UI.Button>();
                // A per-iteration copy, so each click delegate captures its own message instead of
                // the shared loop variable.
                int index = i;
                // LINK opens contentData as a web link. Any other type shows the detail popup.
                if (data[index].contentDisplayType == (int)ContenDisplayType.LINK)
                {
                    //Show webview
                    buttonAnnounce.GetComponent<melderia_button_web>().url = data[index].contentData;
                }
                else
                {
                    //Show detail nomal
                    buttonAnnounce.onClick.AddListener(delegate () { detailHandle(data[index]); });
                }

            }
        }
    }

    public void tabHandle(int index)
    {
        if (!isLoadingData)
        {
            if (cacheData[index] != null)
            {
                currentType = index;
                // Replays the cached list through the same handler, so the cells are rebuilt
                // without a request.
                onGetSystemMessageDone((int)ResultCode.SUCCESS, new RootSystemMessage { messages = cacheData[index] });
            }
            else
            {
                isLoadingData = true;
                configRequest d = new configRequest();
                d.type = listTypeId[index];
                currentType = index;
                TemplateWarpRequestBuilder.getSystemMessage(d);
            }
        }
        else
        {
            UIHelper.Toast("Đang xử lý dữ liệu, vui lòng không chuyển tab");
        }
    }

    public void click()
    {

    }

    public void detailHandle(SystemMessage data)
    {
        // ShowPopup returns without showing anything when a popup with the same detail text is
        // already open.
        UIHelper.ShowPopup(data.title, data.content);
    }
    public void OnShow()
    {
        pm.Show(0);
        pm.SetCellSize(3);
    }

}
