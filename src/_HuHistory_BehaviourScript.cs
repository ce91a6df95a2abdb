/*
 * Loads and shows a list of jackpot history rows in a Unity UI grid. Get_Data asks the server for
 * data and shows a loading status. FillData takes a list of SlotHistory records, destroys the rows
 * from the last fill, clones detailView once per record and fills the clone's Control_HuHistory
 * labels. It then resizes the grid content to fit the rows. The objectList field tracks every
 * spawned row so that ClearList can remove them. detailView is both the status display and the row
 * template.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class _HuHistory_BehaviourScript : MonoBehaviour
{
    public GameObject listView;
    public GameObject detailView;
    public GridLayoutGroup contentListView;

    /// <summary>
    /// Holds every row clone made by FillData, in display order, so that ClearList can destroy
    /// them.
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
        // The request runs only when the toggle turns on. Turning it off does nothing.
        if (toggle.isOn)
        {
            this.UpdateStatus("Đang tải...", true);

            // The lambda only logs a timeout message. No rows are filled here.
            BuildWarpHelper.SLOT_GetSlotHistory(() =>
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
            // When show is false the view was just deactivated. The default lookup skips inactive
            // children, so the label can keep its old text.
            Text label_1 = this.detailView.GetComponentsInChildren<Text>().FirstOrDefault();
            if (label_1 != null)
            {
                label_1.text = status;
            }
        }
    }

    public void FillData(List<SlotHistory> dataList)
    {
        this.UpdateStatus("Đang tải...", true);

        if (dataList != null && dataList.Any())
        {
            // The template is hidden before cloning, so each clone starts inactive until it is
            // parented.
            this.UpdateStatus("Đang tải...", false);
            this.ClearList();

            foreach (SlotHistory data in dataList)
            {
                GameObject instance = GameObject.Instantiate(this.detailView);
                Control_HuHistory detail = instance.GetComponent<Control_HuHistory>();
                detail.Label_DisplayName.text = data.displayName;
                detail.Label_Time.text = DateTimeConverter.ToNow(data.time);
                detail.Label_Bet.text = LongConverter.ToK(data.bet);
                detail.Label_Win.text = LongConverter.ToK(data.win);

                // Passing false keeps the clone's local layout rather than its world position, so
                // the grid can place it.
                instance.transform.SetParent(this.contentListView.transform, false);
                instance.SetActive(true);

                // The count is read before Add, so rows 0, 2, 4 get a transparent background and
                // the odd rows keep the template colour.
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
            // One extra cell is added to the height. For example, 3 records with cellSize.y 40
            // give (3+1)*40 = 160.
            sizeDelta.y = (dataList.Count + 1) * this.contentListView.GetComponent<GridLayoutGroup>().cellSize.y;

            this.contentListView.GetComponent<RectTransform>().sizeDelta = sizeDelta;
        }
        else
        {
            // A null or empty list hides the template and leaves the rows from the last fill in
            // place.
            this.UpdateStatus("--", false);
        }
    }

    /// <summary>
    /// Its fields match the labels that FillData sets on each row.
    /// </summary>
    public class HuHistoryDataInServer
    {
        public string displayName;

        public string time;

        public long bet;

        public long win;
    }
}
