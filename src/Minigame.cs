/*
 * Acts as the shared hub for overlay minigames. While enabled it listens to the warp client's
 * minigame events and keeps the selected game in currentMinigame.id. ShowGame sends a subscription
 * and stores the id at once. Later server responses are routed by their type and by that stored id
 * to LuckySpin, MiniPoker, the history panels and the popup tabs. Quitting clears the id, and
 * HideMenu uses it to decide the fade cover. Static helpers spawn effect objects and push new
 * balances into whichever screens are open.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Minigame : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the static helper CreateSpecialEfx needs a Minigame to have woken before it
    /// is called.
    /// </summary>
    public static Minigame Instance;

    public Image fadeCover;
    public LuckySpin luckySpin;
    public MiniPoker miniPoker;
    public melderia_taixiu taixiu;

    public Mini_RootData currentMinigame;
    
    public _HuHistory_BehaviourScript jackpotHistory;
    public _UserHistory_BehaviourScript userHistory;

    public PopUpBehaviourScript popup;
    public GameObject specialEfxPrefabs;

    private Animator minigameAnim;
    private bool isShow;
    public static readonly string MinigameTweenId = "MinigameTweenId";

    /// <summary>
    /// When a sprite is given, the effect's rect is sized to the sprite bounds times
    /// UIHelper.pixelsPerUnit, so bounds of 2 by 1 units at 100 pixels per unit give a 200 by 100
    /// sizeDelta. With no sprite, the prefab keeps its own size.
    /// </summary>
    public static void CreateSpecialEfx(Sprite sprite, string content, Transform transform) {
        GameObject go = Instantiate(Instance.specialEfxPrefabs, Vector2.zero, Quaternion.identity);
        if (sprite != null)
        {
            go.GetComponent<RectTransform>().sizeDelta = sprite.bounds.size * UIHelper.pixelsPerUnit;
        }
        // Passing false keeps the prefab's local layout under the new parent instead of preserving
        // the world position it was spawned at.
        go.transform.SetParent(transform, false);
        SpecialEffect goScript = go.GetComponent<SpecialEffect>();
        goScript.SetData(sprite, content, Vector3.zero);
    }

    /// <summary>
    /// Stores the balances a minigame paid and shows them in whichever screens are open.
    /// </summary>
    public static void ShowBalance(int gold, int koin)
    {
        Global._G.user.gold = gold;
        Global._G.user.koin = koin;

        if(list_game.instance != null)
        {
            list_game.instance.gold.text = Ultility.FormatNumber(Global._G.user.gold);
            list_game.instance.koin.text = Ultility.FormatNumber(Global._G.user.koin);
        }
        if(GameUIController.Instance != null)
        {
            // A room with chipType 1 shows gold, and any other chipType shows koin. The slot
            // screen below always shows the gold argument.
            GameUIController.Instance.currentUser.SetCoin(Global._G.currentRoom.room.chipType == 1 ? Global._G.user.gold : Global._G.user.koin);
        }
        if(XocdiaUIController.Instance != null)
        {
            XocdiaUIController.Instance.currentUser.SetCoin(Global._G.currentRoom.room.chipType == 1 ? Global._G.user.gold : Global._G.user.koin);
        }
        if (SlotUIController.Instance != null)
        {
            SlotUIController.Instance.userCoinText.text = Ultility.FormatNumber(gold);
        }
    }

    private void Awake()
    {
        Minigame.Instance = this;
        // The Animator must sit on the same GameObject, because ShowMenu and HideMenu drive its
        // isShow parameter.
        this.minigameAnim = base.GetComponent<Animator>();
    }

    private void OnEnable()
    {
        // Handlers attach only if the client exists at enable time. A client created later sends
        // nothing here until this object is disabled and enabled again.
        if (TemplateWarpClient._wc != null)
        {
            TemplateWarpClient._wc.OnMinigameResponse += this._wc_OnMinigameResponse;
            TemplateWarpClient._wc.OnMiniRoomChanged += this._wc_OnMiniRoomChanged;

        }
        // Each enable starts from a fresh record with no game selected, so a selection never
        // survives a disable.
        this.currentMinigame = new Mini_RootData();
        this.currentMinigame.id = MINIGAME_ID.NONE; 
    }

    private void OnDisable()
    {
        if (TemplateWarpClient._wc != null)
        {
            TemplateWarpClient._wc.OnMinigameResponse -= this._wc_OnMinigameResponse;
            TemplateWarpClient._wc.OnMiniRoomChanged -= this._wc_OnMiniRoomChanged;
        }
    }

    private void _wc_OnMiniRoomChanged(Mini_RootData data) {
        // Jackpot pushes are ignored while no game is selected. After that, only a panel that is
        // currently shown gets the new value.
        if (currentMinigame.id != MINIGAME_ID.NONE)
        {
            if (luckySpin.isShow) {
                luckySpin.SetJackpot(data.jackpot);
            }
            if (miniPoker.isShow)
            {
                miniPoker.SetJackpot(data.jackpot);
            }
        }
       
    }

    private void _wc_OnMinigameResponse(Mini_RootData data)
    {
        // A null response hides the spin panel and the menu but leaves currentMinigame.id as it
        // was. If a game is still selected, HideMenu therefore keeps the fade cover up.
        if (data == null) {
            if (luckySpin.isShow) {
                luckySpin.Hide();
            }
            HideMenu();
            return;
        }
        switch (data.type)
        {
            // The detail response comes back after ShowGame's subscription. The branch is chosen
            // from the locally stored id, not from the data. popup.tabs needs at least five
            // entries: spin enables the first two with cell size 2, and poker enables the first
            // three with cell size 3.
            case (byte)ZoneCommand.FE_MINI_GAME_DETAIL_RESPONSE:
                {
                    switch (currentMinigame.id)
                    {
                        case MINIGAME_ID.MINI_SPIN:
                            {
                                luckySpin.Show();
                                luckySpin.SetJackpot(data.jackpot);
                                popup.tabs[0].gameObject.SetActive(true);
                                popup.tabs[1].gameObject.SetActive(true);
                                popup.tabs[2].gameObject.SetActive(false);
                                popup.tabs[3].gameObject.SetActive(false);
                                popup.tabs[4].gameObject.SetActive(false);
                                popup.SetCellSize(2);
                            }
                            break;
                        case MINIGAME_ID.MINI_POKER:
                            {
                                miniPoker.Show();
                                miniPoker.SetJackpot(data.jackpot);
                                popup.tabs[0].gameObject.SetActive(true);
                                popup.tabs[1].gameObject.SetActive(true);
                                popup.tabs[2].gameObject.SetActive(true);
                                popup.tabs[3].gameObject.SetActive(false);
                                popup.tabs[4].gameObject.SetActive(false);
                                popup.SetCellSize(3);
                            }
                            break;
                        case MINIGAME_ID.TREASURE_HUNT:
                            break;
                        default:
                            break;
                    }
                }
                break;
            // The id is cleared before HideMenu runs, so the fade cover goes down. Calling
            // HideMenu first would leave the cover visible.
            case (byte)ZoneCommand.FE_MINI_GAME_DETAIL_QUIT_RESPONSE:
                {
                    switch (currentMinigame.id)
                    {
                        case MINIGAME_ID.MINI_SPIN:
                            {
                                if (luckySpin.isShow)
                                {
                                    luckySpin.Hide();
                                }
                            }
                            break;
                        case MINIGAME_ID.MINI_POKER:
                            {
                                if (miniPoker.isShow)
                                {
                                    miniPoker.Hide();
                                }
                            }
                            break;
                        case MINIGAME_ID.TREASURE_HUNT:
                            break;
                        default:
                            break;
                    }
                    currentMinigame.id = MINIGAME_ID.NONE;
                    HideMenu();
                }
                break;
            //Start Game
            case (byte)ZoneCommand.FE_MINI_GAME_START_GAME_RESPONSE:
                // A start result reaches StartMatch only while the matching panel is shown, so
                // results arriving after a hide are dropped.
                switch (currentMinigame.id)
                {
                    case MINIGAME_ID.MINI_SPIN:
                        {
                            if (luckySpin.isShow && data != null)
                            {
                                luckySpin.StartMatch(data);
                            }
                        }
                        break;
                    case MINIGAME_ID.MINI_POKER:
                        {
                            if (miniPoker.isShow && data != null)
                            {
                                miniPoker.StartMatch(data);
                            }
                        }
                        break;
                    case MINIGAME_ID.TREASURE_HUNT:
                        break;
                    default:
                        break;
                }
                break;
            //Huhistory
            case (byte)(ZoneCommand.FE_MINI_GAME_HU_GLOBAL_RESPONSE):
                {
                    // Jackpot history is filled whatever game is selected, because the panel is
                    // shared.
                    jackpotHistory.FillData(data.history);

                }
                break;
            //UserHistory
            case (byte)ZoneCommand.FE_MINI_GAME_USER_HISTORY_RESPONSE:
                {
                    // User history goes to the filler for the selected game. Treasure hunt or no
                    // selection drops it.
                    switch (currentMinigame.id)
                    {
                        case MINIGAME_ID.MINI_POKER:
                            {
                                userHistory.FillMiniPokerHistoryData(data.history);
                            }
                            break;
                        case MINIGAME_ID.MINI_SPIN:
                            {
                                userHistory.FillLuckySpinHistoryData(data.history);
                            }
                            break;
                        case MINIGAME_ID.TREASURE_HUNT:
                            break;
                        default:
                            break;
                    }
                }
                break;
            default:
                break;
        }
        
    }


    /// <summary>
    /// Hides both panels and tai xiu, then clears the id before HideMenu so the cover drops.
    /// Deactivating the object last runs OnDisable, which detaches the client handlers.
    /// </summary>
    public void Reset() {
        if (luckySpin.isShow)
        {
            luckySpin.Hide();
        }
        if (miniPoker.isShow)
        {
            miniPoker.Hide();
        }
        //tai xiu
        taixiu.gameObject.SetActive(false);
        this.currentMinigame.id = MINIGAME_ID.NONE;
        this.HideMenu();
        base.gameObject.SetActive(false);
    }

    /// <summary>
    /// Toggles the menu, and here the cover follows the menu state. HideMenu instead ties the cover
    /// to whether a game is selected.
    /// </summary>
    public void ShowMenu()
    {
        this.isShow = !this.isShow;
        this.minigameAnim.SetBool("isShow", this.isShow);
        this.fadeCover.gameObject.SetActive(this.isShow);
    }

    public void HideMenu()
    {
        if (this.isShow)
        {
            this.isShow = false;
            this.minigameAnim.SetBool("isShow", false);
        }
        // The cover follows whether currentMinigame.id is set, not the menu state. It stays up
        // after the menu closes while a game is selected.
        this.fadeCover.gameObject.SetActive(this.currentMinigame.id != MINIGAME_ID.NONE);
    }

    public void ShowGame(int gameType)
    {
        // While a game is selected, any request is refused except asking for mini poker again
        // while poker is selected. With MINI_SPIN selected, gameType 0 shows the toast. With
        // MINI_POKER selected, gameType 0 goes on and subscribes again.
        if (currentMinigame.id != MINIGAME_ID.NONE && !(currentMinigame.id == MINIGAME_ID.MINI_POKER && gameType == 0)) {
            this.HideMenu();
            UIHelper.Toast("Bạn đang tham gia minigame...", -130, null).gameObject.transform.SetParent(base.transform);

            return;
        }
        switch (gameType)
        {
            case 0:
                // If the subscription times out, the callback resets the id to NONE so a new game
                // can be chosen.
                BuildWarpHelper.MINI_Sub(MINIGAME_ID.MINI_POKER, 100, 1, () =>
                {
                    UIHelper.Log("MINI_Sub  MINI_SPIN is time out", true);
                    this.currentMinigame.id = MINIGAME_ID.NONE;

                });
                // The id is stored right after sending, before any reply. The detail response uses
                // it to decide which panel to show.
                this.currentMinigame.id = MINIGAME_ID.MINI_POKER;
                break;
            case 1:
                BuildWarpHelper.MINI_Sub(MINIGAME_ID.MINI_SPIN, 0, 1, () =>
                {
                    UIHelper.Log("MINI_Sub  MINI_SPIN is time out", true);
                    this.currentMinigame.id = MINIGAME_ID.NONE;

                });
                this.currentMinigame.id = MINIGAME_ID.MINI_SPIN;
                break;
            case 2:
                // Tai xiu never sets currentMinigame.id, so the guard above does not block another
                // game while it is open.
                this.taixiu.gameObject.SetActive(true);
                this.taixiu.subscribe();
                break;
        }
        // Closes the menu after a choice. With a poker or spin id now set, HideMenu keeps the
        // cover up.
        this.HideMenu();
    }

    public void GetHuHistory()
    {
        // History requests need a selected game because they are keyed by its id. The reply
        // arrives through _wc_OnMinigameResponse.
        if (currentMinigame.id == MINIGAME_ID.NONE)
        {
            return;
        }
        //huhistory
        BuildWarpHelper.MINI_GetJackpotHis(currentMinigame.id, () =>
        {
            // The timeout message reads currentMinigame.id when it fires, which may differ from
            // the id that was requested.
            UIHelper.Log("MINI_GetJackpotHis " + currentMinigame.id + " is time out!", true);

        });
    }
    public void GetUserHistory()
    {
        if (currentMinigame.id == MINIGAME_ID.NONE)
        {
            return;
        }
        // Works like GetHuHistory: the reply is routed to the user history filler for whichever
        // game is selected when it arrives.
        BuildWarpHelper.MINI_GetUserHis(currentMinigame.id, () =>
        {
            UIHelper.Log("GetUserHistory " + currentMinigame.id + " is time out!", true);

        });
    }
    
}
