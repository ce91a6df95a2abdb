using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Daily login popup: the day-by-day and consecutive-login rewards of the promotion configuration, where
/// the player stands in the streak, and today's claim.
/// </summary>
public class popup_dailylogin : MonoBehaviour
{
    public _PopupMessage pm;
    public GameObject contentDays;
    public GameObject contentConsecutive;
    public GameObject cellReward;
    public Text labelStatus;
    public Button btnClaim;
    public Button btnClose;

    public static readonly Queue<Action> ExecuteOnMainThread = new Queue<Action>();

    private GameObject[] listDays;

    void Awake()
    {
        btnClaim.onClick.AddListener(() => { OnClaim(); });
        btnClose.onClick.AddListener(() => { OnClose(); });

        // The configuration is the one list_game kept from PROMOTION_CONFIGURE; it opens this popup
        // only once both parts are there.
        listDays = new GameObject[Global._G.days_login.gold.Count];
        for (int i = 0; i < listDays.Length; i++)
        {
            listDays[i] = AddCell(contentDays, "Ngày " + (i + 1), Global._G.days_login.gold[i]);
        }
        for (int i = 0; i < Global._G.consecutive_days_login.days.Count; i++)
        {
            AddCell(contentConsecutive, Global._G.consecutive_days_login.days[i] + " ngày liên tiếp", Global._G.consecutive_days_login.gold[i]);
        }
    }

    void Update()
    {
        while (ExecuteOnMainThread.Count > 0)
        {
            ExecuteOnMainThread.Dequeue().Invoke();
        }
    }

    private GameObject AddCell(GameObject content, string title, long gold)
    {
        GameObject cell = Instantiate(cellReward);
        cell.transform.SetParent(content.transform, false);
        Text[] cellText = cell.GetComponentsInChildren<Text>();
        cellText[0].text = title;
        cellText[1].text = Ultility.CoinToStringNoMark(gold) + " " + Global._G.goldName;
        return cell;
    }

    public void OnShow()
    {
        // The claim's answer is shared with the message popup, so the handlers are taken back on each show.
        TemplateWarpClient._wc.onGetCurrentDailyLoginDone = (status, data) => { ExecuteOnMainThread.Enqueue(() => { onGetCurrentDailyLoginDone(status, data); }); };
        TemplateWarpClient._wc.onClaimRewardDone = (status) => { ExecuteOnMainThread.Enqueue(() => { onClaimRewardDone(status); }); };
        pm.Show("Điểm danh");
        TemplateWarpRequestBuilder.getCurrentDailyLogin();
    }

    public void OnClose()
    {
        pm.Hide(null, false);
    }

    private void OnClaim()
    {
        TemplateWarpRequestBuilder.claimReward(new claimRequest { type = (int)ClaimType.CONSECUTIVE_LOGIN });
    }

    /// <summary>
    /// days counts today; the day-by-day rewards repeat once the streak passes the last of them.
    /// </summary>
    private void onGetCurrentDailyLoginDone(int resultCode, JSONObject data)
    {
        if (resultCode == (int)ResultCode.SUCCESS)
        {
            int days = int.Parse(data["days"].ToString());
            bool claimed = data["claimed"].ToString() == "true";
            int today = (days - 1) % listDays.Length;
            labelStatus.text = "Bạn đã đăng nhập " + days + " ngày liên tiếp";
            for (int i = 0; i < listDays.Length; i++)
            {
                string state = string.Empty;
                if (i < today || (i == today && claimed))
                {
                    state = "Đã nhận";
                }
                else if (i == today)
                {
                    state = "Hôm nay";
                }
                listDays[i].GetComponentsInChildren<Text>()[2].text = state;
            }
        }
    }

    /// <summary>
    /// The reward itself is told by the server's UPDATE_MONEY popup; the list is asked again to mark today.
    /// </summary>
    private void onClaimRewardDone(int resultCode)
    {
        if (resultCode == (int)ResultCode.SUCCESS)
        {
            TemplateWarpRequestBuilder.getCurrentDailyLogin();
        }
        else if (resultCode == (int)ResponseData.CODE.REWARD_TAKEN)
        {
            UIHelper.Toast("Hôm nay bạn đã nhận thưởng, hãy quay lại vào ngày mai");
        }
        else
        {
            UIHelper.Toast("Nhận thưởng thất bại, vui lòng thử lại");
        }
    }
}
