/*
 * Drives a betting table screen with a batdia that is shaken and opened, betting doors, a player
 * seat, chat and history. A single live instance is kept in a static field. Static wrappers let
 * other code update the screen, and each wrapper logs instead of acting once that instance is
 * gone. SetRoomData rebuilds the board from a room snapshot: it lays out existing bets as chips
 * and picks the timer and toasts from the game state. Chips are pooled objects spawned by AddChips
 * and tracked per door and in ownerCoins. TakeChipToHost and TakeChipToUser send them away, and
 * ClearChips recycles them. Most methods address doors by 1-based pot numbers.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System;
using MsgPack;

public class XocdiaUIController : MonoBehaviour
{
    /// <summary>
    /// Shared DOTween id put on every delayed chip-spawn call, so those pending tweens can be
    /// handled as one group.
    /// </summary>
    public static readonly string AddChipsTweenId = "AddChipsTweenId";
    /// <summary>
    /// Set in Awake; every static method below goes through it.
    /// </summary>
    public static XocdiaUIController Instance;
    public Door[] doors;
    public GameObject[] chipPrefabs;
    public Transform hostTransform;
    public ChipButton[] chipButtons;
    public GameObject huycuocBtn;
    public Transform anotherTransform;
    public Image chipTypeImg;
    public Transform chipsPanelTransform;
    public BatDia batdia;
    public _PlayerScript currentUser;
    public _PlayerList_Helper playerListView;
    public _ChatView_Helper chatViewHelper;

    /// <summary>
    /// Index of the chosen chip button; BetClick uses it to look up the stake in
    /// Ultility.listMoney.
    /// </summary>
    public int coinSelected;
    /// <summary>
    /// Chips the local player has placed this round; ClearBet sends them back and empties the list.
    /// </summary>
    public List<GameObject> ownerCoins;
    public HistoryPopup historyPopup;

    /// <summary>
    /// Latest room snapshot; its chipType picks gold (1) or koin for coin amounts.
    /// </summary>
    RoomInfo roomData;
    List<CasinoVi> historyData;

    public GameObject popupUserPrefab;
    public GameObject popupTopup;
    popup_userInfo popupUserInfo;
    public static void SetTime(int time)
    {
        if (Instance != null)
        {
            Instance.batdia.SetTime(time);
        }
        else
        {
            UIHelper.Log("SetTime: Xocdia UI Controller has been destroyed",true);
        }    
    }

    public static void StartShake()
    {
        if (Instance != null)
        {
            Instance.batdia.StartShake();
        }
        else
        {
            UIHelper.Log("StartShake: Xocdia UI Controller has been destroyed", true);
        }
    }

    public static void StopShake()
    {
        if (Instance != null)
        {
            Instance.batdia.StopShake();
        }
        else
        {
            UIHelper.Log("StopShake: Xocdia UI Controller has been destroyed", true);
        }
    }

    public static void Open()
    {
        if (Instance != null)
        {
            Instance.batdia.Open();
        }
        else
        {
            UIHelper.Log("Open: Xocdia UI Controller has been destroyed", true);
        }
    }

    public static void Close()
    {
        if (Instance != null)
        {
            Instance.batdia.Close();
        }
        else
        {
            UIHelper.Log("Close: Xocdia UI Controller has been destroyed", true);
        }
    }

    public static void SetVis(List<int> vis)
    {
        if (Instance != null)
        {
            Instance.batdia.SetVis(vis);
        }
        else
        {
            UIHelper.Log("SetVis: Xocdia UI Controller has been destroyed", true);
        }
    }

    /// <summary>
    /// Pots are 1-based, so pot 2 marks doors[1] as a winner. Doors not listed are left as they
    /// are.
    /// </summary>
    public static void SetResult(params int[] pot)
    {
        
        if (Instance != null)
        {
            for (int i = 0; i < Instance.doors.Length; i++)
            {
                if (pot.Contains(i + 1))
                {
                    Door d = Instance.doors[i];
                    d.SetWin(true);
                }
            }
        }
        else
        {
            UIHelper.Log("SetResult: Xocdia UI Controller has been destroyed", true);
        }
    }
    /// <summary>
    /// Eight flashes, one every 0.4 s, light a random door from index 0 to 5 (integer Random.Range
    /// excludes its upper bound). At 3.5 s, after the last flash at 2.8 s, the door at index pot is
    /// lit to stay. Here pot indexes doors directly, not 1-based.
    /// </summary>
    public static void SetLucky(int pot, int rate)     {
        if (Instance != null)
        {
            for (int i = 0; i < 8; i++)
            {
                DOVirtual.DelayedCall(0.4f * i, () =>
                {
                    int door = UnityEngine.Random.Range(0, 6);
                    Instance.doors[door].SetLucky(true, rate, 0.4f);
                });
            }

            DOVirtual.DelayedCall(3.5f, () =>
             {
                 Instance.doors[pot].SetLucky(true, rate);
             });
        }
        else
        {
            UIHelper.Log("SetLucky: Xocdia UI Controller has been destroyed", true);
        }
    }

    public static void SetUsers(List<UserData> users)
    {
        if (Instance == null)
        {
            UIHelper.Log("SetUsers: Game UI Controller has been destroyed", true);
            return;
        }
        Instance.UpdateUIPlayers(users);
    }

    public static void SetPlayersInRoom(List<UserData> users)
    {
        if (Instance == null)
        {
            UIHelper.Log("SetPlayersInRoom: Game UI Controller has been destroyed", true);
            return;
        }
        Instance.playerListView.ClearList();
        // Values in the list are shown in the room's chip type, so roomData must already be set.
        Instance.playerListView.FillData(users, Instance.roomData.chipType);
    }

    /// <summary>
    /// roomData is assigned before the null check, so passing null clears the stored room and
    /// changes nothing else.
    /// </summary>
    public static void SetRoomData(RoomInfo roomData)
    {
        if (Instance != null)
        {
            Instance.roomData = roomData;
            if (roomData != null)
            {
                Instance.ResetBoard();
                Instance.roomData = roomData;

                // The chip-type image is hidden when chipType is 1, matching Awake.
                Instance.chipTypeImg.gameObject.SetActive(roomData.chipType != 1);

                if (roomData.slots != null && roomData.slots.Any())
                {
                    foreach (var slot in roomData.slots)
                    {
                        if (slot.bet > 0)
                        {
                            // Bets already on the table are drawn without animation and with
                            // coinIndex -1, so they start at anotherTransform and are not counted
                            // as the player's.
                            List<int> coins = Ultility.ConvertBet2Chip(slot.bet, roomData.chipType);
                            Instance.AddChipsFromUser(slot.pot, coins, -1, false);
                        }
                    }
                    Instance.UpdateRoomBet(roomData.slots);
                }

                int timeCount = roomData.timeCountDown;

                // The cancel-bet button is shown only while the state is BET.
                Instance.huycuocBtn.SetActive(roomData.state == (int)CASINOGameState.BET);
                switch ((CASINOGameState)roomData.state)
                {
                    case CASINOGameState.DEAL:
                        // No countdown is shown during DEAL, whatever the room reports.
                        timeCount = 0;
                        break;

                    case CASINOGameState.BET:
                        UIHelper.Toast("Nhà cái bắt đầu nhận cược");
                        // Entering BET stops any running shake of the batdia.
                        StopShake();
                        break;

                    case CASINOGameState.WAIT:
                        UIHelper.Toast("Nhà cái kết thúc nhận cược");
                        break;

                    case CASINOGameState.END:
                        break;

                    case CASINOGameState.CALCULATE:
                        UIHelper.Toast("Xin vui lòng chờ ván mới");
                        break;
                }
                SetTime(timeCount);
            }
        }
        else
        {
            UIHelper.Log("SetRoomData: Game UI Controller has been destroyed", true);
        }
    }

    public static RoomInfo GetRoomData()
    {
        if (Instance == null)
        {
            UIHelper.Log("GetRoomData: Game UI Controller has been destroyed", true);
            return null;
        }
        return Instance.roomData;
    }

    public static _PlayerScript GetUser()
    {
        if (Instance == null)
        {
            UIHelper.Log("GetRoomData: Game UI Controller has been destroyed", true);
            return null;
        }
        return Instance.currentUser;
    }

    public static void SetChat(RootChatData data)
    {
        if (Instance == null)
        {
            UIHelper.Log("SetUIPlayers: Game UI Controller has been destroyed", true);
            return;
        }

        Instance.chatViewHelper.FillData(data, true);
    }

    /// <summary>
    /// doorIndex is 1-based; numbers past the last door return null.
    /// </summary>
    public static Door GetDoor(int doorIndex)
    {
        if (Instance == null)
        {
            UIHelper.Log("GetDoor: Game UI Controller has been destroyed", true);
            return null;
        }
        if (doorIndex <= Instance.doors.Length)
        {
            return Instance.doors[doorIndex - 1];
        }
        return null;
    }

    /// <summary>
    /// A null list keeps the current history.
    /// </summary>
    public static void SetHistory(List<CasinoVi> hisData)
    {
        if (Instance == null)
        {
            UIHelper.Log("SetHistory: Game UI Controller has been destroyed", true);
            return;
        }
        if (hisData != null)
        {
            Instance.historyData = hisData;
        }
    }

    public static void AddHistory(CasinoVi hisData)
    {
        if (Instance == null)
        {
            UIHelper.Log("AddHistory: Game UI Controller has been destroyed", true);
            return;
        }
        if (hisData != null)
        {
            Instance.historyData.Add(hisData);
        }
        // An open history popup is refreshed at once through HistoryClick, which also trims the
        // list to 30.
        if (Instance.historyPopup.gameObject.activeSelf)
        {
            Instance.HistoryClick();
        }
    }

    public static void SetUserInfo(RootUserInfo data)
    {
        if (Instance != null)
        {
            Instance.popupUserInfo.displayInfo(data);
        }
        else
        {
            UIHelper.Log("SetUserInfo: Xocdia UI Controller has been destroyed",true);
        }
    }
    #region

    /// <summary>
    /// Instance is set first so the static wrappers work from here on. Each chip prefab gets a pool
    /// of 200, and the size handler added here is removed in OnLeaveScene.
    /// </summary>
    void Awake()
    {
        Instance = this;
        UIHelper.Init(this.gameObject);
        Instance.chipTypeImg.gameObject.SetActive(Global._G.currentRoom.room.chipType != 1);
        for (int i = 0; i < chipPrefabs.Length; i++)
        {
            chipPrefabs[i].CreatePool(200);
        }
        UIHelper.instance.OnSizeChanged += Instance_OnSizeChanged;
    }

    /// <summary>
    /// After a size change it waits 1 s, then re-lays every door's chips from the anchors' new
    /// positions. Loose chips are scattered within ±1 horizontally and ±0.4 vertically around
    /// chipsTransform[4]. Stacked chips rise 0.01 per place, capped at 40, so the 41st and 50th
    /// chips both sit at +0.40.
    /// </summary>
    void Instance_OnSizeChanged()
    {
        DOVirtual.DelayedCall(1.0f, () =>
        {
            for (int i = 0; i < doors.Length; i++)
            {

                int index = 0;
                foreach (var item in doors[i].chipOnArea)
                {
                    Vector3 originPos = doors[i].chipsTransform[4].position;

                    Vector3 randomPos = new Vector3(UnityEngine.Random.Range(-1, 1f), UnityEngine.Random.Range(-0.4f, 0.4f), 0);

                    item.SetPosition(originPos + randomPos, false);

                    index++;
                }
                index = 0;
                foreach (var item in doors[i].chipOnColumn)
                {
                    Vector3 offsetPos = Vector3.up * Mathf.Min(index, 40) * 0.01f;

                    item.SetPosition(doors[i].chipsTransform[item.chipIndex].position + offsetPos, false);

                    index++;
                }
            }
        });
    }

    /// <summary>
    /// Chip button labels follow the room's chip type: the gold set when chipType is 1, otherwise
    /// the koin set. UpdateChipStage then syncs the toggle animations.
    /// </summary>
    void Start()
    {
        ownerCoins = new List<GameObject>();
        historyData = new List<CasinoVi>();
        string[] goldChipLabels = new string[] { "500", "2K", "10K", "50K" };
        string[] koinChipLabels = new string[] { "5K", "20K", "100K", "500K" };
        for (int i = 0; i < chipButtons.Length; i++)
        {
            if (Global._G != null && Global._G.currentRoom != null && Global._G.currentRoom.room != null && Global._G.currentRoom.room.chipType == 1)
            {
                chipButtons[i].SetText(goldChipLabels[i]);
            }
            else
            {
                chipButtons[i].SetText(koinChipLabels[i]);
            }
        }
        UpdateChipStage();
    }

	#endregion

    //Update UI
    void Update()
    {

    }

    /// <summary>
    /// Door-tracked chips are collected first and recycled only after every door is reset. A second
    /// pass then recycles any object still tagged "chip". Each pass has its own try, so a failure
    /// in the first still lets the second run.
    /// </summary>
    void ClearChips()
    {
        try
        {
            List<GameObject> _tempChips = new List<GameObject>();
            for (int i = 0; i < doors.Length; i++)
            {
                foreach (var item in doors[i].chipOnArea)
                {
                    _tempChips.Add(item.gameObject);
                }
                foreach (var item in doors[i].chipOnColumn)
                {
                    _tempChips.Add(item.gameObject);
                }
                doors[i].Reset();
            }
            foreach (var item in _tempChips)
            {
                item.Recycle();
            }
        }
        catch (Exception ex)
        {
            UIHelper.Log(this.GetType().Name + "/ClearChips: " + ex.Message, true);
        }
        try
        {
            GameObject[] chips = GameObject.FindGameObjectsWithTag("chip");
            if (chips.Any())
            {
                foreach (var chip in chips)
                {
                    chip.Recycle();
                }
            }
        }
        catch (Exception ex)
        {
            UIHelper.Log(this.GetType().Name + "/ClearChips: " + ex.Message, true);
        }

    }

    void AddChips(List<int> coins, Vector3 from, Door door, bool isOwner, bool beDelay, bool isAnimate)
    {
        // More than three chips are spread over about 2 s. With 10 chips each waits 0.2 s times
        // its index, so the last one spawns at 1.8 s. Three or fewer spawn together.
        float totalTimeDelay = coins.Count <= 3 ? 0 : 2.0f / coins.Count;

        for (int i = 0; i < coins.Count; i++)
        {
            // Copies the loop index so each delayed callback reads its own coin.
            int ii = i;

            TweenCallback callback = () =>
            {
                int type = coins[ii];

                GameObject chip = chipPrefabs[type].Spawn();
                ChipSprite chipSprite = chip.GetComponent<ChipSprite>();
                chip.transform.SetParent(chipsPanelTransform, false);
                chip.transform.position = from;

                chipSprite.isOwner = isOwner;
                chipSprite.chipIndex = type;
                Vector3 positionSuffle = Vector3.zero;
                // Random.Range(0, 9) yields 0 to 8. Once a column holds more than 40 chips, about
                // one new chip in three is scattered loose around chipsTransform[4] instead of
                // stacked.
                if (UnityEngine.Random.Range(0, 9) < 3 && door.ChipCountAt(type) > 40)
                {
                    positionSuffle = new Vector3(UnityEngine.Random.Range(-1, 1f), UnityEngine.Random.Range(-0.4f, 0.4f), 0);
                    chipSprite.SetPosition(door.chipsTransform[4].position + positionSuffle, isAnimate,
                     0, false);
                }
                else
                {
                    // Stacked chips rise 0.01 per chip already on the column, capped at 40. The
                    // extra SetPosition arguments change only for other players' chips on columns
                    // already holding 40 or more.
                    positionSuffle = Vector3.up * Mathf.Min(door.ChipCountAt(type), 40) * 0.01f;
                    chipSprite.SetPosition(door.chipsTransform[type].position + positionSuffle, isAnimate,
                        0, door.ChipCountAt(type) >= 40 && !isOwner, door.ChipCountAt(type) >= 40 ? 400 : 0);
                }
             

                if (door.ChipCountAt(type) < 40 || isOwner)
                {
                    if (isOwner) ownerCoins.Add(chip);
                }
                // Counts are read before AddChip, so they leave out the new chip. The last flag is
                // true while the column has fewer than 40 chips or the chip is the player's.
                door.AddChip(type, chipSprite, door.ChipCountAt(type) < 40 || isOwner);

            };

            // Delays apply only when beDelay is set and there are more than three coins; otherwise
            // each chip spawns immediately.
            if (totalTimeDelay > 0 && beDelay)
                DOVirtual.DelayedCall(totalTimeDelay * ii, callback).SetId(AddChipsTweenId);
            else
                callback();
        }
    }

    #region Public Method

    /// <summary>
    /// Unsubscribes the handler added in Awake before clearing the board.
    /// </summary>
    public void OnLeaveScene()
    {
        UIHelper.instance.OnSizeChanged -= Instance_OnSizeChanged;
        Instance.ResetBoard();
    }

    /// <summary>
    /// Clears every chip, the owner list, door totals, own bets and lucky marks. It also resets the
    /// player seat to ready, with no turn and an empty status.
    /// </summary>
    public void ResetBoard()
    {
        ClearChips();
        ownerCoins.Clear();

        foreach (Door d in doors)
        {
            d.SetAllBet(0);
            d.SetOwnerBet(0);
            d.SetLucky(false, 2);
        }
        if (currentUser != null)
        {
            currentUser.Reset();
            currentUser.SetReady(true);
            currentUser.SetTurn(false, 0, 30);
            currentUser.SetStatus(string.Empty);
        }
    }

    /// <summary>
    /// doorIndex is 1-based. coinIndex -1 means another player's bet starting at anotherTransform;
    /// any other value starts at that chip button and marks the chips as the player's. isAnimate
    /// also turns on the staggered delay.
    /// </summary>
    public void AddChipsFromUser(int doorIndex, List<int> coins, int coinIndex = -1, bool isAnimate = true)
    {
        if (doorIndex > doors.Length)
        {
            UIHelper.Log(this.GetType().Name + " AddChips: doorIndex is out of array 'doors'", true);
            return;
        }

        Vector3 fromPosition = coinIndex == -1 ? anotherTransform.position : chipButtons[coinIndex].gameObject.transform.position;

        AddChips(coins, fromPosition, doors[doorIndex - 1], coinIndex != -1, isAnimate, isAnimate);
    }

    /// <summary>
    /// Each slot's total goes to door pot - 1, and pots past the last door are skipped. With a user
    /// given, own bets pot_bet_1 to pot_bet_6 fill the first six doors and the seat shows gold or
    /// koin by chip type.
    /// </summary>
    public void UpdateRoomBet(List<Slot> slots, UserData user = null)
    {
        if (slots == null || !slots.Any())
        {
            UIHelper.Log("UpdateRoomBet: slots is null or empty", true);
            return;
        }

        foreach (var slot in slots)
        {
            if (slot.pot > doors.Length)
            {
                UIHelper.Log(this.GetType().Name + " UpdateRoomBet: 'pot' is out of array 'doors'", true);
                continue;
            }
            doors[slot.pot - 1].SetAllBet(slot.bet);
        }

        if (user != null)
        {
            if (user.properties != null)
            {
                doors[0].SetOwnerBet(user.properties.pot_bet_1);
                doors[1].SetOwnerBet(user.properties.pot_bet_2);
                doors[2].SetOwnerBet(user.properties.pot_bet_3);
                doors[3].SetOwnerBet(user.properties.pot_bet_4);
                doors[4].SetOwnerBet(user.properties.pot_bet_5);
                doors[5].SetOwnerBet(user.properties.pot_bet_6);
            }
            currentUser.SetCoin(roomData.chipType == 1 ? user.gold : user.koin);
        }
    }

    /// <summary>
    /// Chips fly from the host position at once, without staggering; an empty list does nothing.
    /// </summary>
    public void AddChipFromHost(int doorIndex, List<int> coins, bool isOwner)
    {
        if (doorIndex > doors.Length)
        {
            UIHelper.Log(this.GetType().Name + " AddChips: doorIndex is out of array 'doors'", true);
            return;
        }

        if (coins.Any())
        {
            AddChips(coins, hostTransform.position, doors[doorIndex - 1], isOwner, false, true);
        }
    }

    /// <summary>
    /// pots lists the 1-based doors to keep. Every other door's chips fly to the host, are
    /// destroyed on arrival, and the door is reset.
    /// </summary>
    public void TakeChipToHost(params int[] pots)
    {
        for (int i = 0; i < doors.Length; i++)
        {
            if (pots.Contains(i + 1)) continue;

            foreach (ChipSprite chip in doors[i].chipOnArea)
            {
                chip.SetPosition(hostTransform.position, true, delay: 0, destroyOnComplete: true);
            }

            foreach (var chip in doors[i].chipOnColumn)
            {
                chip.SetPosition(hostTransform.position, true, delay: 0, destroyOnComplete: true);
            }
            doors[i].Reset();
        }
    }

    /// <summary>
    /// For each listed pot, the player's chips fly to chipTypeImg and others fly to
    /// anotherTransform, all destroyed on arrival. The player's chips leave at 0 to 0.4 s by
    /// userIndex % 5. Others leave at up to 1.4 s by index % 15, where index counts every chip on
    /// the door, so the 16th chip leaves with the first.
    /// </summary>
    public void TakeChipToUser(params int[] pots)
    {
        for (int i = 0; i < doors.Length; i++)
        {
            if (pots.Contains(i + 1))
            {
                int index = 0;
                int userIndex = 0;

                foreach (ChipSprite chip in doors[i].chipOnArea)
                {
                    chip.SetPosition(chip.isOwner ? chipTypeImg.transform.position : anotherTransform.position, true, delay: (chip.isOwner ? userIndex % 5 : index % 15) * 0.1f,
                        destroyOnComplete: true);
                    index++;
                    if (chip.isOwner)
                    {
                        userIndex++;
                    }
                }

                foreach (var chip in doors[i].chipOnColumn)
                {
                    chip.SetPosition(chip.isOwner ? chipTypeImg.transform.position : anotherTransform.position, true, delay: (chip.isOwner ? userIndex % 5 : index % 15) * 0.1f,
                        destroyOnComplete: true);
                    index++;
                    if (chip.isOwner)
                    {
                        userIndex++;
                    }
                }

                doors[i].Reset();
            }
        }
    }

    /// <summary>
    /// For each of the player's chips, a fresh chip of the same type is spawned at its position and
    /// sent to chipTypeImg, destroyed on arrival. The original only loses its owner mark and stays
    /// on the door.
    /// </summary>
    public void ClearBet()
    {
        foreach (var chip in ownerCoins)
        {
            ChipSprite cs = chip.GetComponent<ChipSprite>();

            cs.isOwner = false;

            int type = Mathf.Clamp(cs.chipIndex, 0, chipPrefabs.Length);

            var _chip = chipPrefabs[type].Spawn();
            ChipSprite chipSprite = _chip.GetComponent<ChipSprite>();

            _chip.transform.SetParent(chipsPanelTransform, false);
            _chip.transform.position = chip.transform.position;
            chipSprite.SetPosition(chipTypeImg.transform.position, true, 0, true);

        }
        ownerCoins.Clear();
    }
  
    public void BuyCoinClick()
    {
        GameObject pop = Instantiate(popupTopup);
        pop.transform.SetParent(UIHelper.GetCurrentCanvas(), false);
        pop.GetComponent<popup_topup>().OnShow();
    }

    public void BetClick(int doorIndex)
    {
        int money = 0;
        if (Global._G.currentRoom != null && Global._G.currentRoom.room != null)
        {
            // The stake is divided by 10 when chipType is 1, so a list entry of 5000 is sent as
            // 500. Without a room, 0 is sent.
            money = Ultility.listMoney[coinSelected] / (Global._G.currentRoom.room.chipType == 1? 10 : 1);
        }
        // UI door indexes are 0-based; the server call takes the 1-based pot.
        BuildWarpHelper.CASINO_SetBet(doorIndex + 1, money, () => UIHelper.Log("CASINO_SetBet is time out", true));
    }

    public void CoinClick(int coinIndex)
    {
        coinSelected = coinIndex;
        UpdateChipStage();
    }

    public void BackClick()
    {
        BuildWarpHelper.LeaveRoom(()=> UIHelper.Log("Leave room is timeout", true));
    }

    /// <summary>
    /// Drops the oldest entries until at most 30 remain. This trims the stored list itself, not a
    /// copy.
    /// </summary>
    public void HistoryClick()
    {
        while (historyData.Count > 30)
        {
            historyData.RemoveAt(0);
        }
        historyPopup.SetData(historyData);
    }

    public void SoundClick()
    {
        UIHelper.Toast("Chức năng chưa được hoàn thiện");
    }

    public void SettingClick()
    {
        UIHelper.Toast("Chức năng chưa được hoàn thiện");
    }

    public void ClearBetClick()
    {
        // The loading indicator stays up until something hides it; here only the timeout callback
        // does.
        UIHelper.Loading(true);
        BuildWarpHelper.CASINO_ClearBet(() =>
        {
            UIHelper.Log("CASINO_ClearBet is time out", true);
            UIHelper.Loading(false);
        });
    }
    public void Avatar_Click(int index)
    {
        var user = new userRequest();
        var tempUser = new RootUserInfo();

        // Only index 0 fills in the local user's id. The request goes out, and the popup opens
        // with the local user's current data, only when userId is positive.
        if (index == 0)
        {
            user.userId = Global._G.user.id;
            tempUser.user = Global._G.user;
        }
        if (user.userId > 0)
        {
            user.userId = Global._G.user.id;
            tempUser.user = Global._G.user;

            TemplateWarpRequestBuilder.getUserInfo(user);

            popupUserInfo = Instantiate(popupUserPrefab).GetComponent<popup_userInfo>();
            popupUserInfo.displayInfo(tempUser);
            popupUserInfo.displayType(true);
            popupUserInfo.OnShow();
            popupUserInfo.transform.SetParent(this.transform,false);
        }
    }

    /// <summary>
    /// Only the entry matching the local user's id is used. The first time it is stored whole;
    /// after that only gold and koin are copied onto the stored data. The owner flag is cleared
    /// before display.
    /// </summary>
    private void UpdateUIPlayers(List<UserData> users)
    {
        foreach (var user in users)
        {
            if (user.id == Global._G.user.id)
            {
                if (currentUser.Data == null)
                {
                    currentUser.Data = user;
                }
                else
                {
                    currentUser.Data.gold = user.gold;
                    currentUser.Data.koin = user.koin;
                }
                user.owner = false;
                currentUser.SetData(user);

                currentUser.SetCoin(roomData.chipType == 1 ? user.gold : user.koin);
                currentUser.SetReady(true);
                currentUser.SetTurn(false, 0, 30);
                currentUser.SetStatus(string.Empty);
            }
        }
    }

    /// <summary>
    /// Fires IsOn or IsOff on each chip button's Animator to match its toggle state.
    /// </summary>
    public void UpdateChipStage()
    {

        foreach (var it in chipButtons)
        {
            if (it.toggle.isOn)
            {
                it.toggle.gameObject.GetComponent<Animator>().SetTrigger("IsOn");
            }
            else
            {
                it.toggle.gameObject.GetComponent<Animator>().SetTrigger("IsOff");

            }
        }
    }
    #endregion
}
