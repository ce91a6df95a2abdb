/*
 * Awake hooks three server callbacks, each of which only queues its handler, and then asks for the
 * reward list. Update runs the queued handlers, which build reward cells whose buttons open a
 * confirmation. Confirming sends a cash-out request with the reward's id. A successful answer
 * lowers the local gold balance, refreshes the gold labels and asks for the history again. The
 * history handler rebuilds the history tab from scratch, and choosing that tab also asks for it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Cash-out popup with two tabs: the rewards gold can be cashed out for, and the player's requests with
/// their status.
/// </summary>
public class popup_cashout : MonoBehaviour
{
    public PopUpBehaviourScript pm;
    public GameObject contentReward;
    public melderia_cashout cellReward;
    public GameObject contentHistory;
    public GameObject cellHistory;
    public Text currentGold;

    /// <summary>
    /// Whatever thread a callback arrives on, its handler runs later in Update, on Unity's main
    /// thread; the queue is static, so every instance shares it.
    /// </summary>
    public static readonly Queue<Action> ExecuteOnMainThread = new Queue<Action>();

    /// <summary>
    /// In the order of CastOutStatus.
    /// </summary>
    private string[] listStatus = new string[] { "Chờ duyệt", "Đã duyệt", "Đã nhận thưởng", "Bị từ chối", "Lỗi" };

    void Awake()
    {
        // Plain assignment replaces any handler set earlier on these delegates; the list is
        // requested only after all three are in place, so its answer has a handler.
        TemplateWarpClient._wc.onRewardListDone = (status, data) => { ExecuteOnMainThread.Enqueue(() => { onRewardListDone(status, data); }); };
        TemplateWarpClient._wc.onCashOutDone = (status, data) => { ExecuteOnMainThread.Enqueue(() => { onCashOutDone(status, data); }); };
        TemplateWarpClient._wc.onCashoutHistoryDone = (status, data) => { ExecuteOnMainThread.Enqueue(() => { onCashoutHistoryDone(status, data); }); };
        TemplateWarpRequestBuilder.getRewardList();
    }

    void Update()
    {
        // Draining until the count is zero also runs, in the same frame, any action enqueued while
        // another is invoked.
        while (ExecuteOnMainThread.Count > 0)
        {
            ExecuteOnMainThread.Dequeue().Invoke();
        }
    }

    void onRewardListDone(int resultCode, RootCashout data)
    {
        if (resultCode == (int)ResultCode.SUCCESS)
        {
            // Each click listener captures its own reward, since foreach gives a fresh loop
            // variable on each pass.
            foreach (CashoutData reward in data.rewards)
            {
                melderia_cashout cell = Instantiate(cellReward);
                cell.transform.SetParent(contentReward.transform, false);
                // A reward of 500000 gold shows as "500.000 " followed by the gold name.
                cell.gold.text = Ultility.CoinToStringNoMark(reward.gold) + " " + Global._G.goldName;
                cell.displayName.text = reward.name;
                cell.btn.onClick.AddListener(() => { OnCashout(reward); });
            }
        }
    }

    void onCashOutDone(int resultCode, CashoutData data)
    {
        if (resultCode == (int)ResultCode.SUCCESS)
        {
            // Success lowers the local balance by the reward's gold; both labels are refreshed
            // from that balance, and the lobby's only when list_game.instance exists.
            Global._G.user.gold -= data.gold;
            currentGold.text = Ultility.CoinToStringNoMark(Global._G.user.gold);
            if (list_game.instance != null)
            {
                list_game.instance.gold.text = Ultility.FormatNumber(Global._G.user.gold);
            }
            UIHelper.ShowPopup("Đổi thưởng", "Yêu cầu đổi " + data.name + " đã được gửi, vui lòng chờ duyệt.");
            // The history is asked for again so the new request appears in that tab.
            TemplateWarpRequestBuilder.getCashoutHistory();
        }
        else if (resultCode == (int)ResultCode.NOT_ENOUGH_MONEY)
        {
            UIHelper.Toast("Bạn không đủ " + Global._G.goldName + " để đổi phần thưởng này");
        }
        else
        {
            UIHelper.Toast("Đổi thưởng thất bại, vui lòng thử lại");
        }
    }

    void onCashoutHistoryDone(int resultCode, RootCashoutHistory data)
    {
        if (resultCode == (int)ResultCode.SUCCESS)
        {
            // Old history cells are destroyed first, so the tab shows only the latest answer.
            foreach (Transform child in contentHistory.transform)
            {
                Destroy(child.gameObject);
            }
            foreach (CashoutData item in data.history)
            {
                GameObject cell = Instantiate(cellHistory);
                cell.transform.SetParent(contentHistory.transform, false);
                // The cell prefab must hold at least four Text components, in the order name,
                // gold, date, status; passing true counts inactive ones too.
                Text[] cellText = cell.GetComponentsInChildren<Text>(true);
                cellText[0].text = item.name;
                cellText[1].text = Ultility.CoinToStringNoMark(item.gold) + " " + Global._G.goldName;
                cellText[2].text = item.createdDate;
                // item.status is used directly as an index, so it must be 0 to 4 or the lookup
                // throws.
                cellText[3].text = listStatus[item.status];
            }
        }
    }

    private void OnCashout(CashoutData reward)
    {
        // Builds the confirmation text from the reward's gold, in dotted form with the gold name,
        // and the reward's name.
        string content = "Bạn có muốn đổi " + Ultility.CoinToStringNoMark(reward.gold) + " " + Global._G.goldName + " lấy " + reward.name + "?";
        // Only the confirm button sends the request; the cancel button has a null action.
        UIHelper.ShowPopup("Đổi thưởng", content, "Hủy bỏ", null, "Đổi thưởng", () =>
        {
            TemplateWarpRequestBuilder.cashOut(new idRequest { id = reward.id });
        });
    }

    public void tabHandle(int index)
    {
        // Only tab 1, the history, sends a request; the reward list was fetched once in Awake.
        if (index == 1)
        {
            TemplateWarpRequestBuilder.getCashoutHistory();
        }
    }

    public void OnShow()
    {
        // The gold label is refreshed from the local balance before the popup is shown on tab 0.
        currentGold.text = Ultility.CoinToStringNoMark(Global._G.user.gold);
        pm.Show(0);
        pm.SetCellSize(2);
    }
}
