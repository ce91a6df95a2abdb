/*
 * Shows a player's own game history in a Unity UI grid for three game types. Get_Data sends a
 * request, and UpdateStatus shows or hides the detailView template with a status text. Each Fill
 * method follows the same path: destroy the earlier rows, clone the template per record, fill the
 * Control_UserHistory labels, stripe every other row, and resize the grid height. The methods
 * differ only in which record field goes to the win label and how the description index into
 * list_desc is chosen.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// These are the label references that a row template carries. The Fill methods look this component
/// up on each clone.
/// </summary>
public class Control_UserHistory : MonoBehaviour
{
    public Text Label_Id;
    public Text Label_Time;
    public Text Label_Bet;
    public Text Label_Total;
    public Text Label_Win;
    public Text Label_Des;
}

public class _UserHistory_BehaviourScript : MonoBehaviour
{
    public GameObject listView;
    public GameObject detailView;
    public GridLayoutGroup contentListView;

    /// <summary>
    /// FillSlotHistoryData uses any in-range code as an index. FillMiniPokerHistoryData uses only
    /// indices 0 and 3, and FillLuckySpinHistoryData uses 0, 3 and 4.
    /// </summary>
    public readonly string[] list_desc = new string[5] { "Thua", "Đập hũ", "Miễn phí", "Thắng", "Hòa" };

    /// <summary>
    /// Holds the row clones from the last fill. Every Fill method clears it before adding rows.
    /// </summary>
    private List<GameObject> objectList = new List<GameObject>();

    private void Start()
    {
    }

    private void Update()
    {
    }

    public void Get_Data(Toggle toggle)
    {
        // A request is made only when the toggle turns on.
        if (toggle.isOn)
        {
            this.UpdateStatus("Đang tải...", true);

            BuildWarpHelper.SLOT_GetUserHistory(() =>
            {
                UIHelper.Log("SLOT_GetSlotHistory is time out");
            });
        }
    }

    public void ClearList()
    {
        foreach (var item in this.objectList)
        {
            Destroy(item);
        }
        this.objectList.Clear();
    }

    public void UpdateStatus(string status, bool show)
    {
        if (this.detailView != null)
        {
            this.detailView.SetActive(show);
            // After SetActive(false) the default lookup skips inactive children, so hiding may
            // leave the label text unchanged.
            Text label_1 = this.detailView.GetComponentsInChildren<Text>().FirstOrDefault();
            if (label_1 != null)
            {
                label_1.text = status;
            }
        }
    }

    public void FillSlotHistoryData(List<SlotHistory> dataList)
    {
        this.UpdateStatus("Đang tải...", true);

        if (dataList != null && dataList.Any())
        {
            this.ClearList();

            // Hiding the template before cloning means each clone starts inactive until it is
            // parented.
            this.UpdateStatus("Đang tải...", false);

            foreach (SlotHistory data in dataList)
            {
                GameObject instance = GameObject.Instantiate(this.detailView);
                Control_UserHistory detail = instance.GetComponent<Control_UserHistory>();
                // Appending an empty string turns id into text.
                detail.Label_Id.text = data.id + string.Empty;
                detail.Label_Time.text = DateTimeConverter.ToNow(data.time);
                detail.Label_Bet.text = LongConverter.ToK(data.bet);
                detail.Label_Total.text = LongConverter.ToK(data.total);
                detail.Label_Win.text = LongConverter.ToK(data.win);
                // An out-of-range code gives an empty description. For example, code 5 or -1 gives
                // "", and code 3 gives list_desc[3].
                detail.Label_Des.text = (data.code < 0 || data.code >= this.list_desc.Length) ? string.Empty : this.list_desc[data.code];

                instance.transform.SetParent(this.contentListView.transform, false);
                instance.SetActive(true);

                // The count is read before Add, so the even rows become transparent and stripe the
                // list.
                if (this.objectList.Count % 2 == 0)
                {
                    Image image = instance.GetComponent<Image>();
                    if (image != null)
                    {
                        image.color = new Color32(0, 0, 0, 0);
                    }
                }

                this.objectList.Add(instance);
            }

            var sizeDelta = this.contentListView.GetComponent<RectTransform>().sizeDelta;
            // One spare cell is added. For example, 10 records with cellSize.y 30 give (10+1)*30 =
            // 330.
            sizeDelta.y = (dataList.Count + 1) * this.contentListView.GetComponent<GridLayoutGroup>().cellSize.y;

            this.contentListView.GetComponent<RectTransform>().sizeDelta = sizeDelta;
            // Logs the new content height.
            UnityEngine.Debug.Log(sizeDelta.y);
        }
        else
        {
            this.UpdateStatus("--", false);
        }
    }

    /// <summary>
    /// Lich su choi mini poker
    /// </summary>
    /// <param name="dataList"></param>
    public void FillMiniPokerHistoryData(List<SlotHistory> dataList)
    {
        this.UpdateStatus("Đang tải...", true);

        if (dataList != null && dataList.Any())
        {
            this.ClearList();

            this.UpdateStatus("Đang tải...", false);

            foreach (SlotHistory data in dataList)
            {
                GameObject instance = GameObject.Instantiate(this.detailView);
                Control_UserHistory detail = instance.GetComponent<Control_UserHistory>();
                detail.Label_Id.text = data.id + string.Empty;
                detail.Label_Time.text = DateTimeConverter.ToNow(data.time);
                detail.Label_Bet.text = LongConverter.ToK(data.bet);
                // Here the win label shows total, not win.
                detail.Label_Win.text = LongConverter.ToK(data.total);
                // A negative total gives list_desc[0]. Zero or more gives list_desc[3], so a total
                // of 0 counts as index 3.
                detail.Label_Des.text = data.total < 0 ? this.list_desc[0] : this.list_desc[3];

                instance.transform.SetParent(this.contentListView.transform, false);
                instance.SetActive(true);

                if (this.objectList.Count % 2 == 0)
                {
                    Image image = instance.GetComponent<Image>();
                    if (image != null)
                    {
                        image.color = new Color32(0, 0, 0, 0);
                    }
                }

                this.objectList.Add(instance);
            }

            var sizeDelta = this.contentListView.GetComponent<RectTransform>().sizeDelta;
            sizeDelta.y = (dataList.Count + 1) * this.contentListView.GetComponent<GridLayoutGroup>().cellSize.y;

            this.contentListView.GetComponent<RectTransform>().sizeDelta = sizeDelta;
            UnityEngine.Debug.Log(sizeDelta.y);
        }
        else
        {
            this.UpdateStatus("--", false);
        }
    }

    /// <summary>
    /// Lich su choi vong quay may man
    /// </summary>
    /// <param name="dataList"></param>
    public void FillLuckySpinHistoryData(List<SlotHistory> dataList)
    {
        this.UpdateStatus("Đang tải...", true);

        if (dataList != null && dataList.Any())
        {
            this.ClearList();

            this.UpdateStatus("Đang tải...", false);

            foreach (SlotHistory data in dataList)
            {
                GameObject instance = GameObject.Instantiate(this.detailView);
                Control_UserHistory detail = instance.GetComponent<Control_UserHistory>();
                detail.Label_Id.text = data.id + string.Empty;
                detail.Label_Time.text = DateTimeConverter.ToNow(data.time);
                detail.Label_Bet.text = LongConverter.ToK(data.bet);
                // Here the win label shows gold.
                detail.Label_Win.text = LongConverter.ToK(data.gold);
                // If bet is 100 and gold is 50, the result is list_desc[0]. If both are 100, it is
                // list_desc[4]. If gold is 200, it is list_desc[3].
                detail.Label_Des.text = data.bet > data.gold ? this.list_desc[0] : data.bet == data.gold ? this.list_desc[4] : this.list_desc[3];

                instance.transform.SetParent(this.contentListView.transform, false);
                instance.SetActive(true);

                if (this.objectList.Count % 2 == 0)
                {
                    Image image = instance.GetComponent<Image>();
                    if (image != null)
                    {
                        image.color = new Color32(0, 0, 0, 0);
                    }
                }

                this.objectList.Add(instance);
            }

            var sizeDelta = this.contentListView.GetComponent<RectTransform>().sizeDelta;
            sizeDelta.y = (dataList.Count + 1) * this.contentListView.GetComponent<GridLayoutGroup>().cellSize.y;

            this.contentListView.GetComponent<RectTransform>().sizeDelta = sizeDelta;
            UnityEngine.Debug.Log(sizeDelta.y);
        }
        else
        {
            // A null or empty list hides the template and keeps the rows from the last fill.
            this.UpdateStatus("--", false);
        }
    }

    /// <summary>
    /// Its fields match the six labels on Control_UserHistory.
    /// </summary>
    public class UserHistoryDataInServer
    {
        public string id;

        public string time;

        public long bet;

        public long total;

        public long win;

        public string des;
    }
}
