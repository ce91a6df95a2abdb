/*
 * Drives the lobby scene that takes a signed-in user from a game list to a lobby list to a bet or
 * slot-room list, and then into a game scene. Button handlers send requests through
 * TemplateWarpRequestBuilder. The replies come back as TemplateWarpClient callbacks, which
 * addListener queues onto ExecuteOnMainThread and Update then runs, so all UI work happens on
 * Unity's main thread. The reply handlers rebuild the cell lists and switch which of gameGroup,
 * lobbyGroup and roomGroup is active, and groupDisplay records that level for OnBack. Global._G
 * carries the chosen game, lobby and room across scene loads, and callbacks are detached before
 * any scene is loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class list_game : MonoBehaviour
{
	/// <summary>
	/// Game names that OnGameTouch accepts; a touched game outside this list only shows a toast.
	/// </summary>
	private string[] availableGame = new string[]
	{
		"Casino",
		"Card",
		"Slot"
	};
	/// <summary>
	/// Lobby names that OnLobbyTouch accepts. It holds the same thirteen names as
	/// availableDisplayLobby, so every lobby cell that is shown can also be joined.
	/// </summary>
	public static string[] availableLobby = new string[]
	{
		"TLMNDL",
		"TLMNDL_SOLO",
		"SAM",
		"SAM_SOLO",
		"PHOM",
		"PHOM_SOLO",
		"MAUBINH",
		"LIENG",
		"BACAY",
		"BACAY_GA",
		"XOCDIA",
		"BAUCUA",
		"SLOT"
	};

	/// <summary>
	/// Filter for which server games get a cell in onListGameDone. Cells follow the server's order,
	/// not the order here.
	/// </summary>
	private string[] availableDisplayGame = new string[]
	{
		"Casino",
		"Card",
		"Slot"
	};
	/// <summary>
	/// Filter used by InitZone together with the current gameId. Only membership counts; the order
	/// here does not set the order on screen.
	/// </summary>
	public static string[] availableDisplayLobby = new string[]
	{
		"TLMNDL",
		"TLMNDL_SOLO",
		"SAM",
		"SAM_SOLO",
		"MAUBINH",
		"PHOM",
		"PHOM_SOLO",
		"XOCDIA",
		"BAUCUA",
		"SLOT",
		"BACAY",
		"BACAY_GA",
		"LIENG"
	};

	public GameObject Canvas;
	public GameObject hudGroup;
	public GameObject botGroup;
	public GameObject gameGroup;
	public GameObject lobbyGroup;
	public GameObject roomGroup;
	public GameObject roomGroupIn;
	public GameObject slotGroup;
	public GameObject settingGroup;
	public GameObject topUserGroup;

	public popup_cashout popup_cashout;
	public popup_userInfo popup_info;
	public popup_topup popup_topup;
	public popup_message popup_message;
	public popup_friend popup_friend;
	public popup_dailylogin popup_dailylogin;
	public popup_annouce popup_annouce;
	public popup_giftcode popup_giftcode;

	public GameObject lobbyContent;
	public GameObject topUserContent;
	public GameObject goldBetGroup;
	public GameObject chipBetGroup;
	public GameObject gameContentGroup;
	public GameObject slotContent;
	public GameObject normalGame;
	public GameObject casinoGame;

	public GameObject achiCount;
	public GameObject dailyCount;
	public GameObject consCount;
	public GameObject messageCount;

	public GameObject headline;

	public _PlayerScript avatarGroup;

	public Button btnBack;
	public Button btnCashout;
	public Button btnAchievement;
	public Button btnDailyQuest;
	public Button btnDailyLogin;
	public Button btnRanking;
	public Button btnFriend;
	public Button btnMessage;
	public Button btnTopup;
	public Button btnSetting;
	public Button btnAnnouce;
	public GameObject btnGiftCode;
	public Button fadeSetting;
	public Button btnConfig;
	public Button btnFeedBack;
	public Button btnFanpage;
	public Button btnUsercp;
	public Button btnGold;
	public Button btnChip;
	public Button btnGoldBet;
	public Button btnChipBet;
	public Button casinoGold;
	public Button casinoChip;

	public Button gameCell;
	public Button lobbyCell;
	public Button betCell;
	public Button topCell;
	public Button slotCell;
	public Text   displayName;
	public Text   userId;
	public Text   gold;
	public Text   koin;
	public Text   gameName;

	public melderia_annoucement flash_annouce;
	public melderia_setting popup_setting;
	public melderia_feedback popup_feedback;
	public _ChatView_Helper chatViewHelper;

	/// <summary>
	/// Cell arrays built from server replies. Each is nulled and its children destroyed before a
	/// rebuild, and a non-null array marks that a content width has already been scaled by its
	/// length.
	/// </summary>
	private Button[] listGame;
	private Button[] listLobby;
	private Button[] listBetGold;
	private Button[] listBetChip;
	private Button[] listTopUser;
	private Button[] listSlot;
	/// <summary>
	/// Parallel to listSlot: listSlotId[i] is the room id shown by listSlot[i], so jackpot updates
	/// can find their cell.
	/// </summary>
	private int[] listSlotId;
	/// <summary>
	/// Popup instances created lazily from the prefab fields above and reused on later opens.
	/// </summary>
	private popup_cashout _popup_cashout;
	private popup_userInfo _popup_info;
	private popup_topup _popup_topup;
	private popup_message _popup_message;
	private popup_friend _popup_friend;
	private popup_dailylogin _popup_dailylogin;
	private popup_annouce _popup_annouce;
	private popup_giftcode _popup_giftcode;
	/// <summary>
	/// Current navigation level: 0 game list, 1 lobby list, 2 room/bet view. OnBack branches on it.
	/// </summary>
	private int groupDisplay = 0;


	/// <summary>
	/// Set in Awake and cleared in OnGotoScene, so other code sees null once this scene is being
	/// left.
	/// </summary>
	public static list_game instance;

	/// <summary>
	/// Holds reply handlers that network callbacks enqueue; Update drains it each frame.
	/// </summary>
	public static readonly Queue<Action> ExecuteOnMainThread = new Queue<Action>();


	private void Awake()
	{
		instance = this;
	}

	void Start()
	{
		// Handlers must be in place before any request below is sent, or the early replies would
		// have no receiver.
		addListener();

		UIHelper.Init(Canvas);

		btnBack.onClick.AddListener(() =>
		{
			OnBack();
		});

		btnCashout.onClick.AddListener(() =>
		{
			OnCashout();
		});

		btnAchievement.onClick.AddListener(() =>
		{
			OnAchievement();
		});

		btnDailyQuest.onClick.AddListener(() =>
		{
			OnDailyQuest();
		});

		btnDailyLogin.onClick.AddListener(() =>
		{
			OnDailyLogin();
		});

		btnRanking.onClick.AddListener(() =>
		{
			OnRanking();
		});
		btnFriend.onClick.AddListener(() =>
		{
			OnFriend();
		});
		btnMessage.onClick.AddListener(() =>
		{
			OnMessage();
		});
		btnTopup.onClick.AddListener(() =>
		{
			OnTopUp();
		});

		btnSetting.onClick.AddListener(() =>
		{
			OnSetting();
		});
		btnAnnouce.onClick.AddListener(() =>
		{
			OnAnnouce();
		});
		fadeSetting.onClick.AddListener(() =>
		{
			OnHideSetting();
		});
		btnConfig.onClick.AddListener(() =>
		{
			OnConfig();
		});
		btnFeedBack.onClick.AddListener(() =>
		{
			OnFeedback();
		});

		btnFanpage.GetComponent<melderia_button_web>().url = Global._G.fanpage;

		btnUsercp.onClick.AddListener(() =>
		{
			OnUserCP();
		});

		btnGold.onClick.AddListener(() =>
		{
			OnTopUp();
		});
		btnChip.onClick.AddListener(() =>
		{
			OnTopUp();
		});
		casinoGold.onClick.AddListener(() =>
		{
			OnRoomTouch(1000, 1);
		});
		casinoChip.onClick.AddListener(() =>
		{
			OnRoomTouch(1000, 0);
		});

		btnGoldBet.onClick.AddListener(() =>
		{
			OnBetTouch(1);
		});

		btnChipBet.onClick.AddListener(() =>
		{
			OnBetTouch(2);
		});
			
		// A name longer than 12 characters is cut to its first 10 plus "..". A 15-character name
		// shows as 12 characters, while an 11- or 12-character name is shown whole.
		avatarGroup.SetData(Global._G.user, false);
        displayName.text = Global._G.user.displayName;
		if (Global._G.user.displayName.Length > 12)
		{
            displayName.text = Global._G.user.displayName.Substring(0, 10) + "..";
		}

       userId.text = "ID: " + Global._G.user.id;
       gold.text   = Ultility.FormatNumber(Global._G.user.gold);
       koin.text   = Ultility.FormatNumber(Global._G.user.koin);
       Global._G.firstLogin = false;
        // Refreshes gold, koin and passport from the server; onGetUserInfoDone updates the labels
        // set just above.
        TemplateWarpRequestBuilder.getUserInfo(new userRequest { userId = Global._G.user.id });

		if(Global._G.currentRoom != null)
		{
			// On return from a game the room id is reset, while the room's chipType is kept so
			// InitRoom can reopen the matching bet tab.
			Global._G.currentRoom.room.id = 0;
		}

		// goChosser is set after entering a game, so coming back with a cached rootRoom reopens
		// the room view directly, skipping the game and lobby lists.
		if (Global._G.rootRoom != null && Global._G.goChosser == true)
		{
			this.goRoom();
		}
		else
		{
            if (Global._G.rootGame == null)
			{
				TemplateWarpRequestBuilder.getListGame();
			}
			else{
				// Reuses the cached game list instead of asking the server again.
				this.onListGameDone((int)WarpResponseResultCode.SUCCESS, Global._G.rootGame);
			}
			TemplateWarpRequestBuilder.listLobbies(new gameRequest { gameId = -1});
			TemplateWarpRequestBuilder.getPromotionConfigure();
		}

		// System messages are fetched once per login. ADMIN_MESSAGE comes first unless the "display"
		// pref is 0. onGetSystemMessageDone then chains a HEADLINE_MESSAGE request.
		if (!Global._G.isDisplayOnce)
		{
			// With the "display" pref at 0, the popup message is skipped and only headlines are
			// fetched.
			if (PlayerPrefs.GetInt("display", 1) == 1){
				TemplateWarpRequestBuilder.getSystemMessage(new configRequest { type = (int)SystemMessageType.ADMIN_MESSAGE });
				Global._G.currentSystemMessage = (int)SystemMessageType.ADMIN_MESSAGE;
			}
				
			else{
				TemplateWarpRequestBuilder.getSystemMessage(new configRequest { type = (int)SystemMessageType.HEADLINE_MESSAGE });
				Global._G.currentSystemMessage = (int)SystemMessageType.HEADLINE_MESSAGE;
			}	
		}

		TemplateWarpRequestBuilder.getUserMessageCount();

		// Passes the canvas scale to the headline component.
		headline.GetComponent<melderia_headline>().totalScaleX = Canvas.transform.localScale.x;

		//APPLE REVIEW
		if (Global._G.underReview ||Global._G.location != "VN") {
			btnCashout.gameObject.SetActive (false);
			btnFanpage.gameObject.SetActive (false);
			btnAnnouce.gameObject.SetActive (false);
			btnGiftCode.SetActive (false);
			chatViewHelper.gameObject.SetActive (false);

			btnTopup.gameObject.SetActive (false);
			btnGold.gameObject.SetActive(false);
			btnChip.gameObject.SetActive(false);
		}
	}

	void Update()
	{
		// Runs every queued reply, including any that are enqueued while the loop is draining.
		while (ExecuteOnMainThread.Count > 0)
		{
			ExecuteOnMainThread.Dequeue()();
		}
	}


	#region Warp listener API
	/// <summary>
	/// Each callback wraps its handler in a closure on the queue instead of calling it directly.
	/// These are single-delegate assignments, so a later assignment elsewhere replaces them; world
	/// chat is the one event added with +=.
	/// </summary>
	public void addListener()
	{
		TemplateWarpClient._wc.onSignOutDone          = (status) => ExecuteOnMainThread.Enqueue(() => { onSignOutDone(status); });
		TemplateWarpClient._wc.onGetUserInfoDone      = (status, data) => ExecuteOnMainThread.Enqueue(() => { onGetUserInfoDone(status, data); });
		TemplateWarpClient._wc.onListGameDone         = (status, data) => ExecuteOnMainThread.Enqueue(() => { onListGameDone(status, data); });
		TemplateWarpClient._wc.onListLobbiesDone      = (status, data) => ExecuteOnMainThread.Enqueue(() => { onListLobbiesDone(status, data); });
		TemplateWarpClient._wc.onSubGameDone          = (status      ) => ExecuteOnMainThread.Enqueue(() => { onSubGameDone(status); });
		TemplateWarpClient._wc.onUnsubGameDone        = (status      ) => ExecuteOnMainThread.Enqueue(() => { onUnsubGameDone(status); });
        TemplateWarpClient._wc.onJoinLobbyDone        = (status      ) => ExecuteOnMainThread.Enqueue(() => { onJoinLobbyDone(status); });
        TemplateWarpClient._wc.onSubscribeLobbyDone   = (status, data) => ExecuteOnMainThread.Enqueue(() => { onSubscribeLobbyDone(status, data); });
        TemplateWarpClient._wc.onUnsubscribeLobbyDone = (status      ) => ExecuteOnMainThread.Enqueue(() => { onUnsubscribeLobbyDone(status); });
        TemplateWarpClient._wc.onLeaveLobbyDone       = (status      ) => ExecuteOnMainThread.Enqueue(() => { onLeaveLobbyDone(status); });
        TemplateWarpClient._wc.onJoinRoomDone         = (status, data) => ExecuteOnMainThread.Enqueue(() => { onJoinRoomDone(status, data); });
        TemplateWarpClient._wc.onTopUserDone          = (status, data) => ExecuteOnMainThread.Enqueue(() => { onGetTopLevelByGameDone(status, data); });
        TemplateWarpClient._wc.onGetRoomsDone         = (status, data) => ExecuteOnMainThread.Enqueue(() => { onGetRoomsDone(status, data); });
        TemplateWarpClient._wc.onGetPromotionConfigureDone = (status, data) => ExecuteOnMainThread.Enqueue(() => { onGetPromotionConfigureDone(status, data); ; });
        TemplateWarpClient._wc.onGetSystemMessageDone = (status, data) => ExecuteOnMainThread.Enqueue(() => { onGetSystemMessageDone(status, data); ; });
        TemplateWarpClient._wc.onUserMessageCountDone = (status, data) => ExecuteOnMainThread.Enqueue(() => { onUserMessageCountDone(status, data); ; });
        TemplateWarpClient._wc.onActionsInLobbyDone = (data) => ExecuteOnMainThread.Enqueue(() => { onActionsInLobbyDone(data); ; });
        TemplateWarpClient._wc.onNewHeadLine = (data) => ExecuteOnMainThread.Enqueue(() => { onNewHeadLine(data); ; });

        TemplateWarpClient._wc.OnWorldChat += _wc_OnWorldChat;
	}

	/// <summary>
	/// World chat is dropped under review or outside "VN", the same condition that hides the chat
	/// view in Start.
	/// </summary>
	private void _wc_OnWorldChat(RootWorldChat data){
		if (Global._G.underReview ||Global._G.location != "VN") {
			
		} else {
			SetChat(new RootChatData{message = data.message,userName=data.user.displayName,userId=data.user.id});
		}
	}

	/// <summary>
	/// Mirrors addListener. It must run before a scene load, or queued replies would later reach
	/// this destroyed scene's objects.
	/// </summary>
	private void removeListener()
	{
		TemplateWarpClient._wc.onSignOutDone = null;
		TemplateWarpClient._wc.onGetUserInfoDone = null;
		TemplateWarpClient._wc.onListGameDone = null;
		TemplateWarpClient._wc.onListLobbiesDone = null;
		TemplateWarpClient._wc.onSubGameDone = null;
		TemplateWarpClient._wc.onUnsubGameDone = null;
		TemplateWarpClient._wc.onJoinLobbyDone = null;
		TemplateWarpClient._wc.onSubscribeLobbyDone = null;
		TemplateWarpClient._wc.onUnsubscribeLobbyDone = null;
		TemplateWarpClient._wc.onLeaveLobbyDone = null;
		TemplateWarpClient._wc.onJoinRoomDone = null;
		TemplateWarpClient._wc.onTopUserDone = null;
		TemplateWarpClient._wc.onGetRoomsDone = null;
		TemplateWarpClient._wc.onGetPromotionConfigureDone = null;
		TemplateWarpClient._wc.onGetSystemMessageDone = null;
		TemplateWarpClient._wc.onUserMessageCountDone = null;
		TemplateWarpClient._wc.onActionsInLobbyDone = null;
		TemplateWarpClient._wc.onNewHeadLine = null;

		TemplateWarpClient._wc.OnWorldChat -= _wc_OnWorldChat;
	}

    /// <summary>
    /// sign out event
    /// </summary>
	private void onSignOutDone(int resultCode)
	{
		// Closes the socket once the server confirms sign-out.
		WarpChannel.Channel.socket_close();
	}

    /// <summary>
    /// user info event
    /// </summary>
	private void onGetUserInfoDone(int resultCode, RootUserInfo data)
	{
		// Only the currency and passport fields are copied; the rest of the local user object is
		// kept.
		if (resultCode == (int)WarpResponseResultCode.SUCCESS)
		{
            Global._G.user.koin   = data.user.koin;
			Global._G.user.gold   = data.user.gold;
			Global._G.user.passport = data.passport;
            gold.text		      = Ultility.FormatNumber(Global._G.user.gold);
            koin.text 		      = Ultility.FormatNumber(Global._G.user.koin);
		}
	}

	/// <summary>
	/// danh sách game
	/// </summary>
	private void onListGameDone(int resultCode, RootGame data)
	{
        // Caches the game list so Start and OnBack can rebuild the cells without a request.
        Global._G.rootGame = data;
        List<Game> games = new List<Game>();
		if (resultCode == (int)WarpResponseResultCode.SUCCESS)
        {
            if (listGame != null && listGame.Length > 0)
            {
				RectTransform rt = gameContentGroup.GetComponent(typeof(RectTransform)) as RectTransform;
				// The content width is kept equal to the per-cell width times the cell count.
				// Dividing by the old count restores the per-cell width before the new count
				// multiplies it. For example, width 300 with 3 cells becomes 100, and 2 new cells
				// make it 200.
				rt.sizeDelta = new Vector2(rt.sizeDelta.x / listGame.Length, rt.sizeDelta.y);
				foreach (Transform child in gameContentGroup.transform)
			    {
			        GameObject.Destroy(child.gameObject);
			    }
			    listGame  = null;
            }

            foreach(Game g in data.games){
                if (Array.IndexOf(availableDisplayGame, g.name) != -1){
                    games.Add(g);
                }
            }

            int l = games.Count;
			int cl = 0;
			listGame = new Button[l];

			RectTransform rtb = gameContentGroup.GetComponent(typeof(RectTransform)) as RectTransform;
			rtb.sizeDelta = new Vector2(rtb.sizeDelta.x * listGame.Length, rtb.sizeDelta.y);
			foreach (Game g in games)
			{
				// Local copy so each button's closure keeps its own game.
				Game _tempGame = g;
				listGame[cl] = Instantiate(gameCell);
				listGame[cl].onClick.AddListener(() =>{
						OnGameTouch(_tempGame);
				});
				
				listGame[cl].transform.SetParent(gameContentGroup.transform,false);
				// The sprite key is built from the game id, so every shown game needs an
				// "icon_game_<id>" entry in gameDics.
				listGame[cl].image.sprite = ImageSheet.instance.gameDics["icon_game_" + g.id];
				cl++;	
			}
		}
	}

	/// <summary>
	/// danh sách phòng 
	/// </summary>
	private void onListLobbiesDone(int resultCode, RootLobby data)
	{
        if (resultCode == (int)WarpResponseResultCode.SUCCESS)
        {
            // Stored for InitZone, which reads Global._G.listLobby when a game is subscribed.
            Global._G.listLobby = data;
        }
	}

	/// <summary>
	/// load game đã sub
	/// </summary>
	private void onSubGameDone(int resultCode)
	{
		if (resultCode == (int)WarpResponseResultCode.SUCCESS)
		{
			// Subscribing to a game is the step that opens its lobby list.
			InitZone();
		}
	}

	/// <summary>
	/// trở về danh sách game chính
	/// </summary>
	private void onUnsubGameDone(int resultCode)
	{
		if (resultCode == (int)WarpResponseResultCode.SUCCESS)
		{
			gameGroup.SetActive(true);
			lobbyGroup.SetActive(false);
			roomGroup.SetActive(false);
			groupDisplay = 0;
		}
	}

    /// <summary>
    /// join loboy done
    /// </summary>
	private void onJoinLobbyDone(int resultCode)
	{
		// Joining a lobby is followed by subscribing to it; onSubscribeLobbyDone then shows the
		// room view.
		if (resultCode == (int)WarpResponseResultCode.SUCCESS)
		{
            TemplateWarpRequestBuilder.subscribeLobby(new lobbyRequest { lobbyId = Global._G.lobbyId });
		}
        else if (resultCode == (int)WarpResponseResultCode.NOT_ENOUGH_FUND)
        {
            UIHelper.Toast("Có lỗi xảy ra! Vui lòng thử lại!");
            // On this failure the game is unsubscribed and the game list is shown again;
            // groupDisplay returns to 0 once onUnsubGameDone succeeds.
            TemplateWarpRequestBuilder.getUnsubGame(new gameRequest { gameId = Global._G.gameId });
            gameGroup.SetActive(true);
            lobbyGroup.SetActive(false);
            roomGroup.SetActive(false);
        }	
	}

    /// <summary>
    /// subscribe lobby done
    /// </summary>
	private void onSubscribeLobbyDone(int resultCode,RootRoom data)
	{
		if (resultCode == (int)WarpResponseResultCode.SUCCESS)
		{
			groupDisplay = 2;
			gameGroup.SetActive(false);
			lobbyGroup.SetActive(false);
			roomGroup.SetActive(true);
			Global._G.rootRoom = data;

			// SLOT lobbies show a room grid fetched by getRooms. XOCDIA and BAUCUA show the casino
			// panel with fixed-bet buttons. All other lobbies get bet lists from the reply data.
			if (Global._G.lobbyName == "SLOT")
			{
				roomGroupIn.SetActive(false);
				slotGroup.SetActive(true);
				TemplateWarpRequestBuilder.getRooms(new lobbyRequest { lobbyId = Global._G.lobbyId});
			}
			else
			{
				roomGroupIn.SetActive(true);
				slotGroup.SetActive(false);
				if (Global._G.lobbyName == "XOCDIA" || Global._G.lobbyName == "BAUCUA")
				{
					normalGame.SetActive(false);
					casinoGame.SetActive(true);
					gameName.text = GameName.gameDictionary[Global._G.lobbyName];
					TemplateWarpRequestBuilder.getTopLevelByGame(new getTopRequest { zone_id = Global._G.lobbyId});
				}
				else
				{
					normalGame.SetActive(true);
					casinoGame.SetActive(false);
					InitRoom(data);
				}
			}
		}
	}

    /// <summary>
    /// unsubscribe lobby done
    /// </summary>
	private void onUnsubscribeLobbyDone(int resultCode)
	{
		if (resultCode == (int)WarpResponseResultCode.SUCCESS)
		{
			groupDisplay = 1;
			gameGroup.SetActive(false);
			lobbyGroup.SetActive(true);
			roomGroup.SetActive(false);
		}
	}

    /// <summary>
    /// leave lobby done
    /// </summary>
	private void onLeaveLobbyDone(int resultCode)
	{
		if (resultCode == (int)WarpResponseResultCode.SUCCESS)
		{
            // Second step of going back from the room view: leaving is followed by unsubscribing,
            // and onUnsubscribeLobbyDone shows the lobby list.
            TemplateWarpRequestBuilder.unsubscribeLobby(new lobbyRequest { lobbyId = Global._G.lobbyId });
		}
	}
		
	/// <summary>
	/// join phòng
	/// </summary>
	private void onJoinRoomDone(int resultCode,Room _room)
	{
		if (resultCode == (int)WarpResponseResultCode.SUCCESS)
		{
			Global._G.currentRoom = _room;
			// Replaces the global user with this room's copy of the same id, so the game scene
			// gets the room's view of the player.
			foreach (UserData _userTemp in _room.users)
			{
				if (_userTemp.id == Global._G.user.id)
				{
					Global._G.user = _userTemp;
				}
			}

			// Used only in the log line; the scene name is chosen by the lobby name below, with
			// every other lobby falling through to Game_TLMNDL_V2.
			string str = Global._G.lobbyName + "_Scene";
			if (Global._G.lobbyName == "SLOT")
			{
				OnGotoScene("Scene_Slot");
			}
			else if (Global._G.lobbyName == "XOCDIA")
			{
				OnGotoScene("Game_Xocdia_V2");
			}
			else if (Global._G.lobbyName == "BAUCUA")
			{
				OnGotoScene("Game_Baucua_V2");
			}
			else if (Global._G.lobbyName == "BACAY" || Global._G.lobbyName == "BACAY_GA" || Global._G.lobbyName == "LIENG")
			{
				OnGotoScene("Game_BACAY_V2");
			}
			else
			{
				OnGotoScene("Game_TLMNDL_V2");
			}

			UIHelper.Log("DONE GO INGAME " + str);
			// Set after OnGotoScene, which clears it, so the flag survives into the game scene and
			// tells Start to reopen the room view on return.
			Global._G.goChosser = true;
		}
	}

	/// <summary>
	/// danh sách top
	/// </summary>
	private void onGetTopLevelByGameDone(int resultCode, RootTopUser _rtopUser)
	{
		if (resultCode == (int)WarpResponseResultCode.SUCCESS)
		{
			InitTopUser(_rtopUser);
		}
	}

	private void onGetRoomsDone(int resultCode, RootRoomSlot _room)
	{
		if (resultCode == (int)WarpResponseResultCode.SUCCESS)
		{
			InitRoomsSlot(_room);
		}
	}

	private void onGetPromotionConfigureDone(int resultCode, PromotionConfig _data)
	{
		// Reads the payload before the result check; the two day fields are what OnDailyLogin
		// needs before it opens its popup.
		DailyLogin config 	 	   = _data.data;
		if (resultCode == (int)WarpResponseResultCode.SUCCESS)
		{
			Global._G.consecutive_days_login = config.consecutive_days_login;
			Global._G.days_login             = config.days_login;
		}
	}

	/// <summary>
	/// The type is decided by currentSystemMessage. ADMIN_MESSAGE shows the popup and chains
	/// HEADLINE_MESSAGE, which is stored as the headline list.
	/// </summary>
	private void onGetSystemMessageDone(int resultCode, RootSystemMessage _data)
	{
		// currentSystemMessage tells which request this reply answers, since both types share this
		// callback.
		List<SystemMessage> data = _data.messages;
		if (resultCode == (int)WarpResponseResultCode.SUCCESS)
		{
			// Marks the messages as fetched for this login; OnBack clears the flag on sign-out.
			Global._G.isDisplayOnce = true;
			if (Global._G.currentSystemMessage == (int)SystemMessageType.HEADLINE_MESSAGE)
			{
				Global._G.systemHeadline = data;
			}
			else
			{
				// Switches to HEADLINE_MESSAGE before the next reply arrives, so that reply is
				// stored instead of shown.
				TemplateWarpRequestBuilder.getSystemMessage(new configRequest { type = (int)SystemMessageType.HEADLINE_MESSAGE });
				Global._G.currentSystemMessage = (int)SystemMessageType.HEADLINE_MESSAGE;
				if (!Global._G.underReview && Global._G.location == "VN")
				{
					flash_annouce.FillData(data);
					flash_annouce.PopUp.Show("THÔNG BÁO");
				}

			}
		}
	}

	private void onUserMessageCountDone(int resultCode, UserMessageCount data)
	{
		// Each badge is visible only for a count above 0. The true argument finds the Text even
		// when the badge is inactive, so the number is set either way.
		achiCount.SetActive(data.countAchi > 0 ? true : false);
		achiCount.GetComponentInChildren<Text>(true).text = data.countAchi.ToString();

		dailyCount.SetActive(data.countTask > 0 ? true : false);
		dailyCount.GetComponentInChildren<Text>(true).text = data.countTask.ToString();

		consCount.SetActive(data.countCons > 0 ? true : false);
		consCount.GetComponentInChildren<Text>(true).text = data.countCons.ToString();

		messageCount.SetActive(data.countMsg > 0 ? true : false);
		messageCount.GetComponentInChildren<Text>(true).text = data.countMsg.ToString();
	}

	private void onActionsInLobbyDone(SlotJacpot data)
	{
		// Returns before any slot room list has been built.
		if (listSlot == null && listSlotId == null)
			return;

		for (int i = 0; i < listSlotId.Length; i++)
		{
			if (data.roomId == listSlotId[i])
			{
				// Parses the shown amount by removing "." separators, so "1.000.000" becomes
				// 1000000.
				int currentScore = Convert.ToInt32(listSlot[i].GetComponentInChildren<Text>().text.Replace(".", string.Empty));
				int targetScore  = data.jackpot;
				// Step is a fiftieth of the gap, so the count-up takes about 50 frames. For
				// example, 1000000 to 1050000 moves 1000 per frame.
				StartCoroutine(CountUpToTarget(currentScore, targetScore, listSlot[i].GetComponentInChildren<Text>(), Convert.ToInt32((targetScore - currentScore)/50f)));
			}
		}
	}

	private void onNewHeadLine(SystemMessage data){
		Global._G.piorityHeadline.Add(data);
	}

	#endregion

	#region DataUpdate
	private void ChangeContentPopup(Text _Text, string content)
	{
		_Text.text = content;
	}

	/// <summary>
	/// Delayed scene load that detaches callbacks first, without the HUD animations that
	/// OnGotoScene triggers.
	/// </summary>
	IEnumerator OnChangeScene(String _sceneName)
    {
        yield return new WaitForSeconds(0.1f);
		removeListener();
		UnityEngine.SceneManagement.SceneManager.LoadScene(_sceneName);
    }

	private void OnGotoScene(String _sceneName)
	{
		instance = null;
		Global._G.goChosser = false;
		// Starts the hide animations of the bottom and HUD groups before the new scene loads.
		botGroup.GetComponent<Animator>().SetBool("isHidden", true);
		hudGroup.GetComponent<Animator>().SetBool("isHidden", true);
		removeListener();
		UnityEngine.SceneManagement.SceneManager.LoadScene(_sceneName);
	}

	private void OnBack()
	{
		if (groupDisplay == 0)// choose game
        {
			// At the game list, Back means sign-out. After confirmation the stored login prefs are
			// deleted and saved, and the message state is cleared, so the next login fetches
			// system messages again.
			UIHelper.ShowPopup("Đăng xuất", "Bạn muốn đăng xuất?", "Từ chối", null, "Đồng ý", () =>
            {
                TemplateWarpRequestBuilder.signOut();
				Global._G.isDisplayOnce  = false;
				Global._G.systemHeadline = null;

				PlayerPrefs.DeleteKey("userFBId");
				PlayerPrefs.DeleteKey("fbAccessToken");
				PlayerPrefs.DeleteKey("username");
				PlayerPrefs.DeleteKey("password");
				PlayerPrefs.DeleteKey("loginType");

				PlayerPrefs.Save();
				OnGotoScene("Main");
			});
		}
		else if(groupDisplay == 1)// choose lobby
		{
            // At the lobby list, Back unsubscribes the game; onUnsubGameDone switches the groups
            // while the game cells are rebuilt here.
            TemplateWarpRequestBuilder.getUnsubGame(new gameRequest { gameId = Global._G.gameId});
            if (Global._G.rootGame == null)
			{
				TemplateWarpRequestBuilder.getListGame();
			}
            else
			{
                onListGameDone((int)WarpResponseResultCode.SUCCESS, Global._G.rootGame);
			}
		}
		else if(groupDisplay == 2)// choose room
		{
            // At the room view, the lobby list is rebuilt at once while leaveLobby and then
            // unsubscribeLobby run in the background.
            TemplateWarpRequestBuilder.leaveLobby(new lobbyRequest { lobbyId = Global._G.lobbyId});
			InitZone();
		}
	}

	private void OnGameTouch(Game _game)
	{
		if (Array.IndexOf(availableGame, _game.name) != -1)
		{
			gameRequest gameInfo = new gameRequest();
            gameInfo.gameId      = _game.id;
            // Stored globally because later lobby filtering and unsubscribing read this id.
            Global._G.gameId     = gameInfo.gameId;
            TemplateWarpRequestBuilder.getSubGame(gameInfo);
		}
		else
		{
			UIHelper.Toast("Chức năng này sẽ được mở trong thời gian sớm nhất!");
		}

	}

	private void OnLobbyTouch(Lobby _lobby)
	{
		if (Array.IndexOf(availableLobby, _lobby.name) != -1)
		{
			lobbyRequest lobbyInfo = new lobbyRequest();	
			lobbyInfo.lobbyId 	   = _lobby.id;
			// The lobby id and name are stored before joining, because every later step reads them
			// from Global._G: the view choice, room requests and the game scene name.
			Global._G.lobbyId      = lobbyInfo.lobbyId;
			Global._G.lobbyName    = _lobby.name;
            TemplateWarpRequestBuilder.joinLobby(lobbyInfo);
		}
		else
		{
			UIHelper.Toast("Chức năng này sẽ được mở trong thời gian sớm nhất!");
		}
	}

	private void OnRoomTouch(int _roomValue, int _roomType)
	{
		joinRoomRequest roomInfo = new joinRoomRequest();	
		roomInfo.bet 			 = _roomValue;
		roomInfo.type            = _roomType;
		// Type 1 joins with gold and 0 with chips, matching the gold and koin bet lists and the
		// casino buttons.
		TemplateWarpRequestBuilder.joinRoom(roomInfo);
	}

	private void OnBetTouch(int _group)
	{
		// Index 1 skips the first Image found, which includes the button's own Image when it has
		// one.
		Image goldImage = btnGoldBet.GetComponentsInChildren<Image>()[1];
		Image chipImage = btnChipBet.GetComponentsInChildren<Image>()[1];
		Color goldImageColor = goldImage.color;
		Color chipImageColor = chipImage.color;
		// Only 1 selects gold. Any other value, including the 0 chipType that InitRoom may pass,
		// shows the chip bets.
		if (_group == 1)
		{
			chipBetGroup.SetActive(false);
			goldBetGroup.SetActive(true);
			goldImageColor.a = 0f;//off
			chipImageColor.a = 255f;//on
		}
		else
		{
			chipBetGroup.SetActive(true);
			goldBetGroup.SetActive(false);
			goldImageColor.a = 255f;//on
			chipImageColor.a = 0f;//off
		}

		goldImage.color = goldImageColor;
		chipImage.color = chipImageColor;
	}

    private void OnCashout()
    {
        // Unity's null check is also true for a destroyed popup, so one that was closed by being
        // destroyed is created again.
        if (!_popup_cashout)
        {
			_popup_cashout = Instantiate<popup_cashout>(popup_cashout);
			_popup_cashout.transform.SetParent(Canvas.transform, false);
        }
		_popup_cashout.OnShow();
    }

    private void OnAchievement()
    {
        RootUserInfo data = new RootUserInfo{ user = Global._G.user};
        // displayInfo and displayType run only when the popup is first created; OnShow's argument
        // is the only thing that changes per button.
        if (!_popup_info)
        {
            _popup_info = Instantiate<popup_userInfo>(popup_info);
            _popup_info.transform.SetParent(Canvas.transform, false);
            _popup_info.displayInfo(data);
            _popup_info.displayType(false, false);
        }
        _popup_info.OnShow(2);
    }

    private void OnDailyQuest()
    {
        RootUserInfo data = new RootUserInfo { user = Global._G.user };
        if (!_popup_info)
        {
            _popup_info = Instantiate<popup_userInfo>(popup_info);
            _popup_info.transform.SetParent(Canvas.transform, false);
            _popup_info.displayInfo(data);
            _popup_info.displayType(false, false);
        }
        _popup_info.OnShow(3);
    }
    private void OnDailyLogin()
    {
		// Both fields come from the promotion config reply; until it arrives the popup is not
		// opened.
		if (Global._G.days_login != null && Global._G.consecutive_days_login != null)
		{
			if (!_popup_dailylogin)
			{
				_popup_dailylogin = Instantiate<popup_dailylogin>(popup_dailylogin);
				_popup_dailylogin.transform.SetParent(Canvas.transform, false);
			}
			_popup_dailylogin.OnShow();
		}
		else
		{
			UIHelper.Toast("Vui lòng khởi động lại game để làm mới dữ liệu");
		}
    }

	private void OnRanking()
	{
		OnGotoScene("topUser");
	}

    private void OnFriend()
    {
        if (!_popup_friend)
        {
            _popup_friend = Instantiate<popup_friend>(popup_friend);
            _popup_friend.transform.SetParent(Canvas.transform, false);
        }
        _popup_friend.OnShow();
    }

    private void OnMessage()
    {
        if (!_popup_message)
        {
            _popup_message = Instantiate<popup_message>(popup_message);
            _popup_message.transform.SetParent(Canvas.transform, false);
        }
        _popup_message.OnShow();
    }

	private void OnTopUp()
	{
		if (!_popup_topup)
		{
			_popup_topup = Instantiate<popup_topup>(popup_topup);
			_popup_topup.transform.SetParent(Canvas.transform, false);
		}
		_popup_topup.OnShow();
	}

	public void OnUserCP()
    {
        RootUserInfo data = new RootUserInfo { user = Global._G.user };
        if (!_popup_info)
        {
            _popup_info = Instantiate<popup_userInfo>(popup_info);
            _popup_info.transform.SetParent(Canvas.transform, false);
            _popup_info.displayInfo(data);
            _popup_info.displayType(false, false);
        }
        _popup_info.OnShow(0);
    }
	private void OnSetting()
	{
		settingGroup.SetActive(true);
	}
	private void OnHideSetting()
	{
		settingGroup.SetActive(false);
	}

	private void OnAnnouce()
	{
		if (!_popup_annouce)
		{
		    _popup_annouce = Instantiate<popup_annouce>(popup_annouce);
			_popup_annouce.transform.SetParent(this.Canvas.transform, false);
		}
		_popup_annouce.OnShow();
	}

	private void OnConfig(){
		popup_setting.Show();
	}

	private void OnFeedback(){
		popup_feedback.Show();
	}

	#endregion

	#region UI automation

	private void InitZone()
	{
        // Sets level 1 before the lobby reply arrives, so Back works even while the list is still
        // being built.
        groupDisplay = 1;
        if (listLobby != null && listLobby.Length > 0)
        {
			RectTransform rt = lobbyContent.GetComponent(typeof(RectTransform)) as RectTransform;
			rt.sizeDelta = new Vector2(rt.sizeDelta.x / listLobby.Length, rt.sizeDelta.y);
			foreach (Transform child in lobbyContent.transform)
		    {
		        GameObject.Destroy(child.gameObject);
		    }
		    listLobby  = null;
        }
		gameGroup.SetActive(false);
		lobbyGroup.SetActive(true);
		roomGroup.SetActive(false);

        List<Lobby> lobbies = new List<Lobby>();
        RootLobby roots = Global._G.listLobby;
        foreach (Lobby l in roots.lobbies)
        {
            // Keeps only lobbies of the current game whose names are in the display list; the
            // order follows the server list.
            if (Array.IndexOf(availableDisplayLobby, l.name) != -1 && l.gameId == Global._G.gameId)
            {
                lobbies.Add(l);
            }
        }

        int k 	 	   = lobbies.Count;
		int cl 		   = 0;
		listLobby 	   = new Button[k];
		RectTransform rtl = lobbyContent.GetComponent(typeof(RectTransform)) as RectTransform;
		// Uses the same per-cell width scaling as the game list.
		rtl.sizeDelta = new Vector2(rtl.sizeDelta.x * listLobby.Length, rtl.sizeDelta.y);


		Vector2 newAnchorMin = lobbyContent.GetComponentInChildren<RectTransform>().anchorMin ;
		Vector2 newAnchorMax = lobbyContent.GetComponentInChildren<RectTransform>().anchorMax;
		// Fewer than 4 lobbies are centred with x anchors at 0.5; 4 or more are anchored to the
		// left edge so the row can scroll.
		if (lobbies.Count < 4)
		{
			newAnchorMin.x = 0.5f;
			newAnchorMax.x = 0.5f;
		}
		else
		{
			newAnchorMin.x = 0.0f;
			newAnchorMax.x = 0.0f;	
		}

		lobbyContent.GetComponentInChildren<RectTransform>().anchorMin = newAnchorMin;
		lobbyContent.GetComponentInChildren<RectTransform>().anchorMax = newAnchorMax;

		foreach (Lobby l in lobbies)
		{
			Lobby _tempLobby = l;
			listLobby[cl] = Instantiate(lobbyCell);
			listLobby[cl].onClick.AddListener(() =>{
				OnLobbyTouch(_tempLobby);
			});
			UIHelper.Log(l.id + " " + l.name);
			listLobby[cl].transform.SetParent(lobbyContent.transform,false);
			// Each lobby needs an "icon_lobby_<id>" sprite in gameDics.
			listLobby[cl].image.sprite = ImageSheet.instance.gameDics["icon_lobby_" + l.id];
			cl++;	
		}

		Vector3 newPos = lobbyContent.GetComponentInChildren<RectTransform>().position;
		// Resets the row's horizontal position to 100 so a rebuilt list starts from the same
		// place.
		newPos.x = 100.0f;
		lobbyContent.GetComponentInChildren<RectTransform>().position = newPos;
	}

    private void InitRoom(RootRoom data)
	{
		gameName.text = GameName.gameDictionary[Global._G.lobbyName];
        TemplateWarpRequestBuilder.getTopLevelByGame(new getTopRequest { zone_id = Global._G.lobbyId});
        
       	// A room kept from a previous game reopens its chip tab once and is then cleared, so later
       	// visits default to gold.
       	if (Global._G.currentRoom != null)
		{
			OnBetTouch(Global._G.currentRoom.room.chipType);
			Global._G.currentRoom = null;
		}
		else
		{
			OnBetTouch(1);
		}
		if (listBetGold != null && listBetGold.Length > 0)
		{
			foreach (Transform child in goldBetGroup.transform)
			{
				GameObject.Destroy(child.gameObject);
			}
			listBetGold = null;
		}
		int k = data.listBet.gold.Count;
        int cl = 0;
        listBetGold = new Button[k];
        foreach (int roomValue in data.listBet.gold)
		{
			int _tempValue = roomValue;
			listBetGold[cl] = Instantiate(betCell);

			// Every bet gets a cell, but only available ones get a click handler and have their
			// second child hidden; the others stay shown but do nothing.
			if (data.listBetAvailable.gold.Contains(roomValue)){
				listBetGold[cl].transform.GetChild(1).gameObject.SetActive(false);
				listBetGold[cl].onClick.AddListener(() =>{
						OnRoomTouch(_tempValue, 1);
					});
			}
				
			string stringBet = String.Empty;
			// Amounts below 10000 are shown raw, such as "5000"; larger ones go through
			// FormatNumber.
			if (roomValue < 10000)
				stringBet = roomValue.ToString();
			else
			{
				stringBet = Ultility.FormatNumber(roomValue);
			}
			listBetGold[cl].GetComponentInChildren<Text>().text = stringBet;
			listBetGold[cl].transform.SetParent(goldBetGroup.transform,false);
			cl++;	
		}

		if (listBetChip != null && listBetChip.Length > 0)
		{
			foreach (Transform child in chipBetGroup.transform)
			{
				GameObject.Destroy(child.gameObject);
			}
			listBetChip = null;
		}
		k = data.listBet.koin.Count;
        cl = 0;
        listBetChip = new Button[k];

		foreach (int roomValue in data.listBet.koin)
		{
			int _tempValue 		= roomValue;
			listBetChip[cl] 	= Instantiate(betCell);

			if (data.listBetAvailable.koin.Contains(roomValue)){
				listBetChip[cl].transform.GetChild(1).gameObject.SetActive(false);
				listBetChip[cl].onClick.AddListener(() =>{
						OnRoomTouch(_tempValue, 0);
					});
			}

			string stringBet = String.Empty;
			if (roomValue < 10000)
				stringBet = roomValue.ToString();
			else
			{
				stringBet = Ultility.FormatNumber(roomValue);
			}
			listBetChip[cl].GetComponentInChildren<Text>().text = stringBet;
			listBetChip[cl].transform.SetParent(chipBetGroup.transform,false);
			cl++;	
		}
	}

	private void InitTopUser(RootTopUser data)
	{
		if (listTopUser != null && listTopUser.Length > 0)
		{
			foreach (Transform child in topUserContent.transform)
			{
				GameObject.Destroy(child.gameObject);
			}
			listTopUser = null;
		}
		int k  = data.topUsers.Count;
		int cl = 0;
		listTopUser = new Button[k];
		foreach (TopUser _userTemp in data.topUsers)
		{
			listTopUser[cl] = Instantiate(topCell);

			Text[] PlayerText = listTopUser[cl].GetComponentsInChildren<Text>();
			Int32 i = 0;
			foreach (Text stext in PlayerText)
			{
				// The first Text of a row gets the rank, such as "1."; every later Text gets the
				// name, which is cut to 11 characters plus ".." when it is longer than 13.
				if (i == 0)
				{
					stext.text = (cl + 1).ToString() + ".";
				}
				else if(_userTemp.displayName.Length > 13)
				{
					stext.text = _userTemp.displayName.Substring(0, 11) + "..";
				}
				else
				{
					stext.text = _userTemp.displayName;
				}
					
				i++;
			}
			listTopUser[cl].transform.SetParent(topUserContent.transform,false);
			cl++;	
		}
	}

	private void InitRoomsSlot(RootRoomSlot _data)
	{
		// Unlike the other lists, the width here is divided by the old count and multiplied by the
		// reply's room count.
		List<RoomSlot> rooms = _data.rooms;
		if (listSlot != null && listSlot.Length > 0)
		{
			foreach (Transform child in slotContent.transform)
			{
				GameObject.Destroy(child.gameObject);
			}
			RectTransform rt = slotContent.GetComponent(typeof(RectTransform)) as RectTransform;
			rt.sizeDelta = new Vector2(rt.sizeDelta.x / listSlot.Length, rt.sizeDelta.y);
			listSlot  = null;
			listSlotId = null;
		}
		int k  = rooms.Count;
		int cl = 0;
		listSlot = new Button[k];
		listSlotId = new int[k];

		RectTransform rts = slotContent.GetComponent(typeof(RectTransform)) as RectTransform;
		rts.sizeDelta = new Vector2(rts.sizeDelta.x * rooms.Count, rts.sizeDelta.y);

		foreach (RoomSlot _room in rooms)
		{
			listSlot[cl] = Instantiate(slotCell);
			listSlotId[cl] = _room.id;
			Text text = listSlot[cl].GetComponentInChildren<Text>();
			// Captured per room so each click joins with that room's bet, in gold.
			int roomValue = _room.bet;
			text.text = Ultility.CoinToStringNoMark(_room.funds);
			listSlot[cl].transform.SetParent(slotContent.transform,false);
			// Slot icons come from slotDics keyed by room id.
			listSlot[cl].image.sprite = ImageSheet.instance.slotDics["icon_slot_" + _room.id];
			listSlot[cl].onClick.AddListener(() =>{
				OnRoomTouch(roomValue, 1);
			});
			cl++;	
		}
	}

	IEnumerator CountUpToTarget(int currentDisplayScore, int targetScore, Text displayText, int CountUpValue)
	{
		// A step of at least 1 keeps the loop moving. When the target is below the current value,
		// the loop is skipped and the target is written at once.
		if (CountUpValue < 1)
			CountUpValue = 1;
		while (currentDisplayScore < targetScore)
		{
			currentDisplayScore += CountUpValue;
			if (displayText != null)
			{
				displayText.text = Ultility.CoinToStringNoMark(currentDisplayScore);
			}
			// Advances one step per frame.
			yield return null;
		}
		// Writes the exact target, covering a last step that went past it.
		displayText.text = Ultility.CoinToStringNoMark(targetScore);
	}

	public void SetChat(RootChatData data)
	{
		chatViewHelper.FillData(data, true);
	}
		
	/// <summary>
	/// Rebuilds the room view from cached Global._G state when returning from a game. For SLOT it
	/// also subscribes to the lobby, because no join or subscribe reply precedes this path.
	/// </summary>
	public void goRoom()
	{
		groupDisplay = 2;
		gameGroup.SetActive(false);
		lobbyGroup.SetActive(false);
		roomGroup.SetActive(true);
		if (Global._G.lobbyName == "SLOT")
		{
			roomGroupIn.SetActive(false);
			slotGroup.SetActive(true);
			TemplateWarpRequestBuilder.getRooms(new lobbyRequest { lobbyId = Global._G.lobbyId});
			TemplateWarpRequestBuilder.subscribeLobby(new lobbyRequest { lobbyId = Global._G.lobbyId });
		}
		else
		{
			roomGroupIn.SetActive(true);
			slotGroup.SetActive(false);
			if (Global._G.lobbyName == "XOCDIA" || Global._G.lobbyName == "BAUCUA")
			{
				normalGame.SetActive(false);
				casinoGame.SetActive(true);
				gameName.text = GameName.gameDictionary[Global._G.lobbyName];
				TemplateWarpRequestBuilder.getTopLevelByGame(new getTopRequest { zone_id = Global._G.lobbyId});
			}
			else
			{
				normalGame.SetActive(true);
				casinoGame.SetActive(false);
				// Uses the rootRoom cached by onSubscribeLobbyDone before the game was entered.
				InitRoom(Global._G.rootRoom);
			}
		}
	}

	public void ShowGiftCodePopup()
	{
		if (!_popup_giftcode)
		{
			_popup_giftcode = Instantiate(popup_giftcode);
			_popup_giftcode.transform.SetParent(Canvas.transform, false);
		}
		_popup_giftcode.OnShow();
	}
	#endregion
}
