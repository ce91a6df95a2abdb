/*
 * Drives the mini poker panel. The spin button asks the server to start a round. StartMatch then
 * animates five card columns and, after a fixed delay, shows the hand name, the payout and the
 * balance. isSpin is set from StartMatch until SpinDone, and while it is set a spin tap only shows
 * a wait toast. A close tapped during a spin is stored in isQuit and carried out once SpinDone
 * runs.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MiniPoker : MonoBehaviour
{
    public Text jackpotTxt;
    public Text resultTxt;
    public MiniPokerLoopingList[] lists = new MiniPokerLoopingList[5];

    public bool isShow = false;
    public bool isSpin = false;

    public Transform gameTransform;
    Animator anim;

    bool isQuit = false;

    /// <summary>
    /// Mini_RootData.hand indexes this array, so hand values 0 to 9 map to these ten names.
    /// </summary>
    readonly string[] handNames = { "Mậu thầu", "Đôi J+", "Thú", "Sám cô", "Sảnh", "Thùng", "Cù lũ", "Tứ quý", "Thùng phá sảnh", "Nổ hũ" };

    private void Awake()
    {
        anim = GetComponent<Animator>();
    }

    public void Show()
    {
        // Showing the panel clears any close still pending from an earlier session.
        isQuit = false;
        isShow = true;
        anim.SetBool("isShow", true);
    }

    public void Hide()
    {
        isShow = false;
        anim.SetBool("isShow", false);
    }

    public void SetJackpot(int jackpot)
    {
        jackpotTxt.text = Ultility.CoinToStringNoMark(jackpot);
    }

    public void CloseBtn_Click()
    {
        if (isSpin)
        {
            var toast = UIHelper.Toast("Bạn sẽ rời game sau khi vòng quay kết thúc.", -130);
            toast.gameObject.transform.SetParent(gameTransform);
            // The unsubscribe waits here; SpinDone calls this method again after clearing isSpin,
            // so that call takes the else branch.
            isQuit = true;
        }
        else
        {
            // The callback only logs that the unsubscribe timed out.
            BuildWarpHelper.MINI_UnSub(MINIGAME_ID.MINI_POKER, () => {
                UIHelper.Log($"MINI_UnSub is timeout!", true);
            });
        }
    }

    public void SpinBtn_Click()
    {
        if (isSpin)
        {
            var toast = UIHelper.Toast("Vui lòng chờ...", -130);
            toast.gameObject.transform.SetParent(gameTransform);
            return;
        }

        // isSpin is set only when the server's StartMatch arrives, so taps made before that reach
        // this call.
        BuildWarpHelper.MINI_StartMatch(MINIGAME_ID.MINI_POKER, () => {
            UIHelper.Log($"MINI_StartMatch is timeout!", true);
        });
    }

    public void StartMatch(Mini_RootData data)
    {
        SetJackpot(data.jackpot);
        isSpin = true;
        resultTxt.text = string.Empty;

        // Each column runs through a few random cards and stops on its card of the hand, the later
        // columns a little after the earlier ones.
        for (int i = 0; i < lists.Length; i++)
        {
            // Each column gets six frames: five random card indexes, where the int Random.Range
            // excludes 52 and so gives 0 to 51, then the dealt card in the last slot.
            var results = new int[6];
            for (int k = 0; k < results.Length - 1; k++)
            {
                results[k] = Random.Range(0, 52);
            }
            results[results.Length - 1] = data.cards[i];
            lists[i].resultPanel.SetActive(false);
            lists[i].gameObject.SetActive(true);
            // Column i spins for 2 + 0.15·i seconds, so the fifth column (i = 4) stops at 2.6 s,
            // before the 3.5 s result delay.
            lists[i].StartCoroutine(lists[i].DoSpin(2f + i * 0.15f, results));
        }

        // SetId tags this call with the shared minigame tween id, so it is killed along with the
        // other minigame tweens.
        DOVirtual.DelayedCall(3.5f, () =>
        {
            SpinDone(data.gold, data.koin);
            resultTxt.text = handNames[data.hand] + " " + Ultility.CoinToString(data.winGolds);

            if (data.isWinJackpot)
            {
                string key = "slot_win_1";
                // A missing sprite key passes null to the jackpot effect instead of throwing.
                var sprite = ImageSheet.instance.slotDics.ContainsKey(key) ? ImageSheet.instance.slotDics[key] : null;
                Minigame.CreateSpecialEfx(sprite, string.Empty, gameTransform);
            }
        }).SetId(Minigame.MinigameTweenId);
    }

    private void SpinDone(int gold, int koin)
    {
        isSpin = false;

        Minigame.ShowBalance(gold, koin);

        if (isQuit)
        {
            // Runs the close again now that isSpin is false, so it unsubscribes; isQuit is then
            // cleared.
            CloseBtn_Click();
            isQuit = false;
        }
    }
}
