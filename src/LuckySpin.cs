/*
 * Runs a spin-wheel minigame with two rings and an animated jackpot counter. The buttons send
 * unsubscribe or start requests through BuildWarpHelper. StartMatch takes a result and turns the
 * rings to its faces, and SpinDone shows the new balance once they stop. isSpin blocks a second
 * spin while one runs, and a close pressed during a spin is held in isQuit and carried out by
 * SpinDone.
 */
using DG.Tweening;
using MsgPack.Serialization;
using UnityEngine;
using UnityEngine.UI;
public class LuckySpin : MonoBehaviour
{
    public Text jackpotTxt;
    public GameObject largeCircle;
    public GameObject smallCircle;

    public bool isShow = false;
    public bool isSpin = false;

    public Transform gameTransform;
    public Animator maskAnim;
    Animator anim;

    int currentJackpot;
    int nextJackpot;
    int stepJackpot;

    bool isQuit = false;

    private void Awake()
    {
        anim = GetComponent<Animator>();
    }

    private void FixedUpdate()
    {
        // While shown, the display climbs by stepJackpot each fixed tick. Once it reaches the
        // target, or when the panel is hidden or the target drops, it snaps to the target.
        if (currentJackpot < nextJackpot && isShow)
        {
            currentJackpot += stepJackpot;
        }
        else
        {
            currentJackpot = nextJackpot;
        }

        jackpotTxt.text = Ultility.CoinToStringNoMark(currentJackpot);
    }

    public void Show()
    {
        isQuit = false;
        isShow = true;
        anim.SetBool("isShow", true);
        maskAnim.SetBool("isFade", false);
    }

    public void Hide()
    {
        isShow = false;
        anim.SetBool("isShow", false);
    }

    public void SetJackpot(int jackpot)
    {
        nextJackpot = jackpot;
        if (currentJackpot == 0) currentJackpot = jackpot;
        // The step is the gap times the frame time, halved, with a minimum of 1. Going from 1000
        // to 2000 with a 0.02 delta gives 10 per tick. On the first call the counter is 0, so it
        // starts at the target with no ramp.
        stepJackpot = Mathf.Max(Mathf.FloorToInt((nextJackpot - currentJackpot) * Time.deltaTime / 2), 1);
    }

    public void CloseBtn_Click()
    {
        // Closing during a spin only shows a toast and defers the close. The callback passed to
        // MINI_UnSub only logs a timeout.
        if (isSpin)
        {
            var toast = UIHelper.Toast("Bạn sẽ rời game sau khi vòng quay kết thúc.", -130);
            toast.gameObject.transform.SetParent(gameTransform);
            isQuit = true;
        }
        else
        {
            BuildWarpHelper.MINI_UnSub(MINIGAME_ID.MINI_SPIN, () => {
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

        BuildWarpHelper.MINI_StartMatch(MINIGAME_ID.MINI_SPIN, () => {
            UIHelper.Log($"MINI_StartMatch is timeout!", true);
        });
    }

    public void StartMatch(Mini_RootData data)
    {     
        maskAnim.SetBool("isFade", true);

        SetJackpot(data.jackpot);
        isSpin = true;

        int gold = data.gold;
        int koin = data.koin;
        int winChips = data.winChips;
        int winGolds = data.winGolds;
        bool isWinJackpot = data.isWinJackpot;

        int largFace = data.vi == null ? 0 : data.vi.largFace; // >= 1 && <= 12
        int smallFace = data.vi == null ? 0 : data.vi.smallFace; // >= 1 && <= 8

        // Killing without completing leaves each ring at its current angle, so the new tween
        // starts from there.
        largeCircle.transform.DOKill(false);
        smallCircle.transform.DOKill(false);

        if (isShow)
        {
            int largAdd = UnityEngine.Random.Range(3, 8);
            int smallAdd = UnityEngine.Random.Range(3, 8);
            // Faces are 30 degrees apart on the large ring and 45 on the small, plus 3 to 7 full
            // turns, from the current angle to that one; largFace 4 with 5 turns ends at 1890 degrees.
            largeCircle.transform.DORotate(Vector3.forward * ((largFace - 1) * 30 + 360 * largAdd), 3f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetId(Minigame.MinigameTweenId);
            smallCircle.transform.DORotate(Vector3.back * ((1 - smallFace) * 45 + 360 * smallAdd), 3f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetId(Minigame.MinigameTweenId);

            // The mask clears half a second before the rings stop at three seconds.
            DOVirtual.DelayedCall(2.5f, () => {
                maskAnim.SetBool("isFade", false);
            });

            // The payout reads the locals captured above. It shares its tween id with the rings,
            // so killing that id cancels it along with them.
            DOVirtual.DelayedCall(3f, () =>
            {
                SpinDone(gold, koin);

                if (isWinJackpot)
                {
                    string key = "slot_win_1";
                    var sprite = ImageSheet.instance.slotDics.ContainsKey(key) ? ImageSheet.instance.slotDics[key] : null;
                    Minigame.CreateSpecialEfx(sprite, string.Empty, gameTransform);
                }

                if (winGolds > 0)
                {
                    var toast = UIHelper.Toast($"{Ultility.CoinToString(winGolds)} iCash", -130);
                    toast.gameObject.transform.SetParent(gameTransform);
                    toast.SetType(ToastType.RED);
                    // The gold toast sits 30 units above the chip toast (70 against 40). Both
                    // drift up 50 over one second after a two-second delay.
                    toast.transform.position += Vector3.up * 70;
                    toast.transform.DOMoveY(toast.transform.position.y + 50, 1f).SetDelay(2f);
                }
                if (winChips > 0)
                {
                    var toast = UIHelper.Toast($"{Ultility.CoinToString(winChips)} Xu", -130);
                    toast.gameObject.transform.SetParent(gameTransform);
                    toast.SetType(ToastType.GREEN);
                    toast.transform.position += Vector3.up * 40;
                    toast.transform.DOMoveY(toast.transform.position.y + 50, 1f).SetDelay(2f);
                }
            }).SetId(Minigame.MinigameTweenId);
        }
        else
        {
            // When hidden, the rings jump to the face angles with no extra turns, toasts or
            // effects. largFace 4 gives 90 degrees.
            largeCircle.transform.rotation = Quaternion.Euler(Vector3.forward * (largFace - 1) * 30);
            smallCircle.transform.rotation = Quaternion.Euler(Vector3.back * (1 - smallFace) * 45);
            SpinDone(gold, koin);
        }
    }

    private void SpinDone(int gold, int koin)
    {
        // isSpin is cleared first so the deferred CloseBtn_Click takes the unsubscribe branch
        // instead of deferring again.
        isSpin = false;
        
        Minigame.ShowBalance(gold, koin);

        if (isQuit)
        {
            CloseBtn_Click();
            isQuit = false;
        }
    }
}
