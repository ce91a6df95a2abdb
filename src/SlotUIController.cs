/*
 * Drives the slot-machine screen through static methods that other code calls on the single live
 * Instance set in Awake. A spin runs as DoSpin, which marks the behaviour as spinning and starts
 * the reels, then ShowLine, which staggers each pay line and schedules OnSpinCompleted on a tagged
 * DOTween delay that ResetSpin can cancel. OnSpinCompleted clears the spinning flag and then
 * either leaves the room, if BackClick was pressed mid-spin, or hands over to auto-spin. Jackpot
 * updates set a target that FixedUpdate counts toward in fixed steps. Other helpers spawn effects,
 * fill the history panels and update the coin texts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class SlotUIController : MonoBehaviour
{
    /// <summary>
    /// Awake overwrites this, so the most recently awakened controller wins. The static methods
    /// that check it for null log and return instead of acting.
    /// </summary>
    public static SlotUIController Instance;
    public Text userCoinText;
    public Text jackPotText;
    public Text winText;
    public SlotMachine slotMachine;
    public _SlotBehaviourScript slotBehavior;
    public _HuHistory_BehaviourScript HuHistory;
    public _UserHistory_BehaviourScript UserHistory;
    public PopUpBehaviourScript popup;
    public GameObject specialEfxPrefabs;
    public GameObject chipPrefabs;
    public Transform userCoinTransform;
    public GameObject popupTopup;
    /// <summary>
    /// Tag on the delayed completion call in ShowLine, so that ResetSpin can kill it with
    /// DOTween.Kill.
    /// </summary>
    public static readonly string slotMachineDoTweenId = "SlotMachine";

    /// <summary>
    /// Set by SetRoomData. SetJackPot ignores updates while this is null or when their room id does
    /// not match it.
    /// </summary>
    private RoomInfo roomData;
    /// <summary>
    /// currentJackpot is the value on screen, nextJackpot the latest target and stepJackpot the
    /// amount added per fixed tick.
    /// </summary>
    private int currentJackpot;
    private int nextJackpot;
    private int stepJackpot;
    /// <summary>
    /// Set when BackClick is pressed during a spin, so that OnSpinCompleted leaves the room instead
    /// of auto-spinning.
    /// </summary>
    private bool isQuit;

    public static void CreateSpecialEfx(Sprite sprite, string content)
    {
        GameObject specialEfxGO = Instantiate(Instance.specialEfxPrefabs, Vector2.zero, Quaternion.identity);
        // The world-space bounds of the sprite are scaled by UIHelper.pixelsPerUnit, which
        // UIHelper.Init derives from canvas height and camera size. With a null sprite the prefab
        // keeps its own size.
        if (sprite != null)
        {
            specialEfxGO.GetComponent<RectTransform>().sizeDelta = sprite.bounds.size * UIHelper.pixelsPerUnit;
        }
        specialEfxGO.transform.SetParent(Instance.slotBehavior.transform, false);
        SpecialEffect SpecialEffect = specialEfxGO.GetComponent<SpecialEffect>();
        SpecialEffect.SetData(sprite, content, Vector3.zero);
    }

    public static void CreateCoinRainEfx()
    {
        Vector3 initPos = new Vector3(UnityEngine.Random.Range(-1.3f, 1.3f), UnityEngine.Random.Range(-0.5f, 1.2f), 0);
        // The upper bound is drawn again on every pass, so this spawns at least 30 and at most 49
        // coins. All of them start from one shared random point and fly toward the user coin
        // display.
        for (int i = 0; i < UnityEngine.Random.Range(30, 50); i++)
        {
            GameObject CoinGO = Instance.chipPrefabs.Spawn();
            CoinGO.transform.SetParent(Instance.slotBehavior.transform, false);
            CoinGO.transform.position = initPos;
            CoinGO.GetComponent<ChipEffect>().Run(Instance.userCoinTransform.position, 0);
        }
    }

    public static void SetRoomData(RoomInfo roomData)
    {
        if (Instance != null)
        {
            // Stores the room and passes its id to the popup. If the controller is gone, the data
            // is dropped and only logged.
            Instance.roomData = roomData;
            Instance.popup.SetRoomId(roomData.id);
        }
        else
        {
            UIHelper.Log("SetRoomData: SlotUIController has been destroyed", true);
        }
    }

    public static RoomInfo GetRoomData()
    {
        if (Instance == null)
        {
            UIHelper.Log("GetRoomData: SlotUIController has been destroyed", true);
            return null;
        }
        return Instance.roomData;
    }

    public static void SetJackPot(int roomId, int jackpot)
    {
        if (Instance == null)
        {
            UIHelper.Log("SetJackPot: SlotUIController is not exist", true);
            return;
        }
        if (Instance.roomData != null && Instance.roomData.id == roomId)
        {
            Instance.nextJackpot = jackpot;
            // When the display is still 0, the first value is shown at once instead of counting up
            // from zero.
            if (Instance.currentJackpot == 0)
            {
                Instance.currentJackpot = jackpot;
            }
            // The step is the gap times delta time over two, with a minimum of 1, so the count
            // takes about two seconds. A gap of 1000 with delta time 0.02 gives 10 per tick, which
            // is 100 ticks of 0.02 s. A lower target gives 1, and FixedUpdate then snaps straight
            // to it.
            Instance.stepJackpot = Mathf.Max(Mathf.FloorToInt((Instance.nextJackpot - Instance.currentJackpot) * Time.deltaTime / 2), 1);//ƒë·∫£m b·∫£o ch·∫°y max 2 gi√¢y th√¨ h·∫øt r·∫•c tho√°t ch·∫°y real-time
        }
    }

    public static void SetWinCoinAndSpinAndUserCoin(int chip, int freeSpin, int userCoin)
    {
        if (Instance == null)
        {
            UIHelper.Log("SetWinCoinAndSpin: SlotUIController is not exist", true);
            return;
        }
        Instance.winText.text = Ultility.FormatNumber(chip);
        Instance.slotBehavior.FreeValue = freeSpin; //spin mi·ªÖn ph√≠
        Instance.userCoinText.text = Ultility.CoinToStringNoMark(userCoin);
    }

    public static void DoSpin(List<int[]> faces)
    {
        if (Instance == null)
        {
            UIHelper.Log("DoSpin: SlotUIController is not exist", true);
            return;
        }
        // Stays true until OnSpinCompleted runs. BackClick reads it to decide whether leaving must
        // wait.
        Instance.slotBehavior.isSpining = true;
        Instance.slotMachine.Spin(faces);
    }

    public static void ShowLine(List<PayLine> payLines)
    {
        if (Instance == null)
        {
            UIHelper.Log("ShowLine: SlotUIController is not exist", true);
            return;
        }
        // Line i is drawn on both the frame and the reel symbols at i*0.7 s, and the null call
        // clears the highlights after the last one. With 2 lines they show at 0 and 0.7 s, clear
        // at 1.4 s, and completion runs at 3 s. With 5 lines, clearing and completion both happen
        // at 3.5 s. An empty list completes after 1 s.
        for (int i = 0; i < payLines.Count; i++)
        {
            Instance.slotBehavior.ShowLine(payLines[i].line, i * (0.7f));
            Instance.slotMachine.ShowLine(payLines[i].matched, i * (0.7f));
        }
        Instance.slotMachine.ShowLine(null, payLines.Count * 0.7f);

        // Completion waits Count+1 seconds, capped at 3, but no less than the clearing call. It
        // carries slotMachineDoTweenId, so ResetSpin can cancel it.
        DOVirtual.DelayedCall(Math.Max(Mathf.Min(payLines.Count + 1, 3), payLines.Count * 0.7f), () =>
        {
            OnSpinCompleted();
        }).SetId(slotMachineDoTweenId);
    }

    public static void OnSpinCompleted()
    {
        // This is cleared before BackClick runs, so that BackClick takes its leave branch instead
        // of setting isQuit again.
        Instance.slotBehavior.isSpining = false;
        if (Instance.isQuit)
        {
            Instance.BackClick();
        }
        else
        {
            // AutoSpin gets control here, and the win display is reset to 0.
            Instance.slotBehavior.AutoSpin();
            Instance.winText.text = "0";
        }
    }

    public static void ResetSpin()
    {
        // Killing the tagged delay stops any pending OnSpinCompleted. The highlights are then
        // cleared at once.
        DOTween.Kill(slotMachineDoTweenId);
        Instance.slotMachine.ShowLine(null, 0);
        Instance.winText.text = "0";
    }

    public static void SetHistory(List<SlotHistory> hisData, bool isHuHis)
    {
        if (Instance == null)
        {
            UIHelper.Log("SetHistory: Game UI Controller has been destroyed", true);
            return;
        }
        // A null list is ignored. isHuHis sends the data to HuHistory; otherwise it goes to
        // UserHistory.
        if (hisData != null)
        {
            if (isHuHis)
            {
                Instance.HuHistory.FillData(hisData);
            }
            else
            {
                Instance.UserHistory.FillSlotHistoryData(hisData);
            }
        }
    }

    void Awake()
    {
        Instance = this;
        UIHelper.Init(gameObject);
        chipPrefabs.CreatePool(200);
        userCoinText.text = Ultility.CoinToStringNoMark(Global._G.user.gold); //s·ªë coin sau m·ªói l·∫ßn quay
        // current and next start equal, so the room funds show without counting until SetJackPot
        // raises the target. stepJackpot stays 0 until then.
        currentJackpot = Global._G.currentRoom.room.funds;//gi√° tr·ªã qu·ªπ th∆∞·ªüng 
        nextJackpot = currentJackpot;//gi√° tr·ªã qu·ªπ th∆∞·ªüng ti·∫øp theo
        isQuit = false;
    }

    void Start()
    {
    }

    void FixedUpdate()
    {
        // Adds stepJackpot each fixed tick while below the target. Once the target is reached, or
        // whenever the target is lower, it snaps to the target.
        if (currentJackpot < nextJackpot)
        {
            currentJackpot += stepJackpot;
        }
        else
        {
            currentJackpot = nextJackpot;
        }
        jackPotText.text = Ultility.CoinToStringNoMark(currentJackpot);

    }

    public void BuyCoinClick()
    {
        // Each click instantiates a new top-up popup under the current canvas.
        GameObject popupGo = Instantiate(popupTopup);
        popupGo.transform.SetParent(UIHelper.GetCurrentCanvas(), false);
        popupGo.GetComponent<popup_topup>().OnShow();
    }

    public void BackClick()
    {
        // Leaving is deferred: isQuit makes OnSpinCompleted call back here once the spin ends, and
        // a toast tells the player.
        if (slotBehavior.isSpining)
        {
            isQuit = true;
            UIHelper.Toast("Bạn sẽ rời phòng sau khi kết thúc quay", -130);
        }
        else
        {
            isQuit = false;
            // The callback given to LeaveRoom only logs a timeout.
            BuildWarpHelper.LeaveRoom(() =>
            {
                UIHelper.Log("Leave room is timeout", true);
            });
        }
    }

    public void SettingClick()
    {
    }
}
