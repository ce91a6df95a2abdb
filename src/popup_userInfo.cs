/*
 * Shows a player's profile popup with info, stats, achievement and daily-quest tabs. From it the
 * viewer can add or remove a friend, hand over room ownership, claim rewards or jump into a game's
 * lobby. Awake sets network-client callbacks that only enqueue work into a static queue, and
 * Update drains that queue, so the handlers run inside Unity's frame loop. Callers are expected to
 * call displayInfo before displayType, because displayType and the friend and owner buttons read
 * the stored userInfo. Tabs load lazily through tabhandle, and clicking an unfinished goal outside
 * a game starts a sub-game, join-lobby, subscribe-lobby chain that ends on the room list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class popup_userInfo : MonoBehaviour {

    public PopUpBehaviourScript popupTab;

    public GameObject popupUserinfo;
    /// <summary>
    /// The four content panels in tab order; Awake copies them into listGroup as indexes 0 to 3.
    /// </summary>
    public GameObject infoGroup, statGroup, achiGroup, questGroup;
    public Button btnChangeOwner, btnAddFriend, btnDeleteFriend, btnUpdate, btnChangePass;
    public update updateGroup;
    public changepass changepassGroup;
    public _PlayerScript avatar;
    public Image iconGold;
    public Text displayName, asserts, asserts1, gender;
    public GameObject contentStat, cellStat, contentAchi, cellAchieve, contentQuest;
    /// <summary>
    /// listStat holds the stat rows, and listAchieve holds the rows of whichever of the achievement
    /// or quest tabs was filled last. Both handlers reuse listAchieve, so a non-null value makes
    /// either one clear its own panel first.
    /// </summary>
    GameObject[] listGroup, listStat, listAchieve;
    Image[] starCell;

    /// <summary>
    /// Profile on display, set by displayInfo; displayType, tabhandle, OnChangeOwner and the friend
    /// buttons read its user id.
    /// </summary>
    RootUserInfo userInfo;
    /// <summary>
    /// Coin amounts of the goal last clicked for claiming; the bonus handlers fall back to them
    /// when the server reply carries zero.
    /// </summary>
    private int rewardChip, rewardGold;
    /// <summary>
    /// The isGetUser flags let tabhandle skip a request once that tab has loaded; isInGame comes
    /// from displayType and decides whether rows offer the go-to action.
    /// </summary>
    private bool isGetUserStat, isGetUserAchi, isGetUserQuest, isInGame;

    /// <summary>
    /// Static, so one queue serves every instance of this popup; actions run in the order they were
    /// enqueued and are removed as they run.
    /// </summary>
    public static readonly System.Collections.Generic.Queue<System.Action> ExecuteOnMainThread = new System.Collections.Generic.Queue<System.Action>();
    void Awake()
    {
        // Registered first so replies to requests sent from this popup find a handler.
        addListener();	
        listGroup = new GameObject[4] { infoGroup, statGroup, achiGroup, questGroup };
        btnChangeOwner.onClick.AddListener(() => OnChangeOwner());
        btnUpdate.onClick.AddListener(() => OnUpdate());
        btnChangePass.onClick.AddListener(() => OnChangePass());

        avatar.isPopup = true;
    }
	
	void Update() {
        // The while re-checks Count, so actions queued while draining also run in this same frame.
        while (ExecuteOnMainThread.Count > 0) {
            ExecuteOnMainThread.Dequeue().Invoke();
        }
    }

    private void addListener () {
		// Each callback only wraps its handler in an action on ExecuteOnMainThread; the handler
		// itself, which touches UI objects, runs later from Update. Assigning with = replaces
		// whatever delegate the shared client held for that event.
		TemplateWarpClient._wc.onAddFriendsDone = (resultCode=>{ 
			ExecuteOnMainThread.Enqueue(()=>{ 
                onAddFriendsDone(resultCode);
            });
		});

		TemplateWarpClient._wc.onDeleteFriendDone = (resultCode=>{ 
			ExecuteOnMainThread.Enqueue(()=>{ 
                onDeleteFriendDone(resultCode);
            });
		});

		TemplateWarpClient._wc.onGetUserStatDone = ((resultCode, data)=>{ 
			ExecuteOnMainThread.Enqueue(()=>{ 
                onGetUserStatDone(resultCode, data);
            });
		});

		TemplateWarpClient._wc.onGetUserAchievementDone = ((resultCode, data)=>{ 
			ExecuteOnMainThread.Enqueue(()=>{ 
                onGetUserAchievementDone(resultCode, data);
            });
		});

		TemplateWarpClient._wc.onGetAchievementBonusDone = ((resultCode, data)=>{ 
			ExecuteOnMainThread.Enqueue(()=>{ 
                onGetAchievementBonusDone(resultCode, data);
            });
		});

		TemplateWarpClient._wc.onGetDailyMissionDone = ((resultCode, data)=>{ 
			ExecuteOnMainThread.Enqueue(()=>{ 
                onGetDailyMissionDone(resultCode, data);
            });
		});

		TemplateWarpClient._wc.onGetDailyBonusDone = ((resultCode, data)=>{ 
			ExecuteOnMainThread.Enqueue(()=>{ 
                onGetDailyBonusDone(resultCode, data);
            });
		});

		TemplateWarpClient._wc.onChangeOwnerDone = (resultCode=>{ 
			ExecuteOnMainThread.Enqueue(()=>{ 
                onChangeOwnerDone(resultCode);
            });
		});

		TemplateWarpClient._wc.onGetUserInfoDone = ((resultCode, data)=>{ 
			ExecuteOnMainThread.Enqueue(()=>{ 
                onGetUserInfoDone(resultCode, data);
            });
		});

		TemplateWarpClient._wc.onSubGameDone = (resultCode=>{ 
			ExecuteOnMainThread.Enqueue(()=>{ 
                onSubGameDone(resultCode);
            });
		});

		TemplateWarpClient._wc.onJoinLobbyDone = (resultCode=>{ 
			ExecuteOnMainThread.Enqueue(()=>{ 
                onJoinLobbyDone(resultCode);
            });
		});

		TemplateWarpClient._wc.onSubscribeLobbyDone = ((resultCode, data)=>{ 
			ExecuteOnMainThread.Enqueue(()=>{ 
                onSubscribeLobbyDone(resultCode, data);
            });
		});

	}

	/// <summary>
	/// Clears all twelve delegates set by addListener, so later replies are no longer queued for
	/// this popup.
	/// </summary>
	private void removeListener () {
		TemplateWarpClient._wc.onAddFriendsDone = null;
		TemplateWarpClient._wc.onDeleteFriendDone = null;
		TemplateWarpClient._wc.onGetUserStatDone = null;
		TemplateWarpClient._wc.onGetUserAchievementDone = null;
		TemplateWarpClient._wc.onGetAchievementBonusDone = null;
		TemplateWarpClient._wc.onGetDailyMissionDone = null;
		TemplateWarpClient._wc.onGetDailyBonusDone = null;
		TemplateWarpClient._wc.onChangeOwnerDone = null;
		TemplateWarpClient._wc.onGetUserInfoDone = null;
		TemplateWarpClient._wc.onSubGameDone = null;
		TemplateWarpClient._wc.onJoinLobbyDone = null;
		TemplateWarpClient._wc.onSubscribeLobbyDone = null;
	}

	/// <summary>
	/// Toasts the result, adding the code on failure, and hides the popup in both cases.
	/// </summary>
	void onAddFriendsDone(int resultCode) {
        string noti = string.Empty;
        if (resultCode == (int)ResultCode.SUCCESS) {
            noti = "Kết bạn thành công";
        } else {
            noti = "Kết bạn thất bại, Mã lỗi " + resultCode;
        }
        UIHelper.Toast(noti);
        popupTab.Hide();
    }

    /// <summary>
    /// Same pattern as adding a friend, but it hides through OnClose.
    /// </summary>
    void onDeleteFriendDone(int resultCode) {
        string noti = string.Empty;
        if (resultCode == (int)ResultCode.SUCCESS) {
            noti = "Xóa bạn thành công";
        } else {
            noti = "Xóa bạn thất bại (" + resultCode + ")";
        }
        UIHelper.Toast(noti);
        OnClose();
    }

    /// <summary>
    /// Rebuilds the stats tab on success. Other codes leave the panel and isGetUserStat unchanged,
    /// so tabhandle will send the request again the next time.
    /// </summary>
    void onGetUserStatDone(int resultCode, RootStat _data) {
        List<Stat> data = _data.data;
        if (resultCode == (int)ResultCode.SUCCESS) {
            isGetUserStat = true;
            // On a reload, the old rows are destroyed and the panel height is reset before the new
            // rows are built.
            if (listStat != null && listStat.Length > 0) {
                RectTransform rt = contentStat.GetComponent(typeof(RectTransform)) as RectTransform;
                rt.sizeDelta = new Vector2(903, 100);
                foreach (Transform child in contentStat.transform) {
                    Destroy(child.gameObject);
                }
                listStat = null;
            }


            RectTransform _rt = contentStat.GetComponent(typeof(RectTransform)) as RectTransform;
            // Each row adds 95 to the height: seven stats give a 903 by 665 panel.
            _rt.sizeDelta = new Vector2(903, 95 * data.Count);
            listStat = new GameObject[data.Count];

            // One threshold row per stat icon slot. The icon index is one more than the position
            // of the highest threshold that the value reaches.
            int[][] levels = {
                    new int[]{ 0, 5, 50, 500, 5000, 10000 },
                    new int[]{ 0, 5, 25, 250, 2500, 5000 },
                    new int[]{ 0, 1, 5, 10, 100, 500 }};

            // Highest level first.
            data.Sort((x, y) => y.level.CompareTo(x.level));
            for (int i = 0; i < data.Count; i++) {
                listStat[i] = Instantiate(cellStat);
                string lobbyIcon = "TLMNDL";
                // Falls back to the "TLMNDL" key when the zone matches no known lobby; otherwise
                // the key is the lobby id, so zoneId 5 gives "icon_lobby_5". The last matching
                // lobby wins.
                for (int j = 0; j < Global._G.listLobby.lobbies.Count; j++) {
                    if (Global._G.listLobby.lobbies[j].id == data[i].zoneId) {
                        lobbyIcon = Global._G.listLobby.lobbies[j].id.ToString();
                    }
                }

                listStat[i].GetComponent<melderia_stat>().gameIcon.sprite = ImageSheet.instance.gameDics["icon_lobby_" + lobbyIcon];
                listStat[i].GetComponent<melderia_stat>().gameName.text = data[i].zoneDesc;
                listStat[i].GetComponent<melderia_stat>().level = data[i].level;
                listStat[i].GetComponent<melderia_stat>().levelCount.text = data[i].level + "";
                listStat[i].GetComponent<melderia_stat>().winCount.text = data[i].win + "";
                listStat[i].GetComponent<melderia_stat>().loseCount.text = data[i].loss + "";

                // Up to three stat icons are read from archs[0..2], one for each entry there is.
                if(data[i].archs != null && data[i].archs.Count > 1)
                {
                    List < Arch > list = data[i].archs;
                    int index = 1;
                    // k picks both the threshold row and the icon slot, and the sprite key is slot
                    // then index. For k = 0 and actual 60, thresholds 0, 5 and 50 are reached but
                    // 500 is not, so index is 3 and the key is "1_3".
                    for (int k = 0; k < 3 && k < list.Count; k++)
                    {
                        // Reset for each slot; a value below 0 reaches no threshold, so its key
                        // ends in 1.
                        index = 1;
                        for (int j = 0; j < levels[k].Length; j++)
                        {
                            if (list[k].actual >= levels[k][j]) index = j + 1;
                        }
                        if (k == 0)
                        {
                            listStat[i].GetComponent<melderia_stat>().statIcon1.sprite = ImageSheet.instance.otherDics[(k + 1) + "_" + index];
                        }
                        else if (k == 1)
                        {
                            listStat[i].GetComponent<melderia_stat>().statIcon2.sprite = ImageSheet.instance.otherDics[(k + 1) + "_" + index];
                        }
                        else if (k == 2)
                        {
                            listStat[i].GetComponent<melderia_stat>().statIcon3.sprite = ImageSheet.instance.otherDics[(k + 1) + "_" + index];
                        }
                    }
                }
                

                // Passing false keeps the prefab's local layout under the scroll content instead
                // of preserving its world position.
                listStat[i].transform.SetParent(contentStat.transform, false);
            }
        }
    }

    /// <summary>
    /// Filters achievements down to displayable lobbies, then rebuilds the achievements tab and
    /// marks it as loaded.
    /// </summary>
    void onGetUserAchievementDone(int resultCode, RootAchievement _data) {
        List<Achievement> list = new List<Achievement>();
        List<Achievement> data = new List<Achievement>();
        if (_data != null) {
            list = _data.data;

            List<Lobby> listAll = new List<Lobby>();
            RootLobby temp = Global._G.listLobby;
            foreach (var element in temp.lobbies) {
                // Only lobbies whose name appears in list_game.availableDisplayLobby count.
                if (System.Array.IndexOf(list_game.availableDisplayLobby, element.name) != -1) {
                    listAll.Add(element);
                }
            }
            // The extra lobby with id -1 lets achievements whose zoneId is -1 pass the filter.
            listAll.Add(new Lobby { id = -1 });

            // Each achievement is added once per lobby whose id matches its zoneId, in the
            // server's order until the sort below.
            for (int i = 0; i < list.Count; i++) {
                for (int j = 0; j < listAll.Count; j++) {
                    if (list[i].zoneId == listAll[j].id) {
                        data.Add(list[i]);
                    }
                }
            }
        } else {
            // With no payload the data list stays empty and resultCode is overwritten with 4.
            resultCode = 4;
        }

        if (resultCode == (int)ResultCode.SUCCESS) {
            isGetUserAchi = true;
            if (listAchieve != null) {
                RectTransform rt = contentAchi.GetComponent(typeof(RectTransform)) as RectTransform;
                rt.sizeDelta = new Vector2(1151, 126);
                foreach (Transform child in contentAchi.transform) {
                    Destroy(child.gameObject);
                }
                listAchieve = null;
            }

            RectTransform _rt = contentAchi.GetComponent(typeof(RectTransform)) as RectTransform;
            // Each row adds 126 to the height: eight achievements give a 1151 by 1008 panel.
            _rt.sizeDelta = new Vector2(1151, 126 * data.Count);
            listAchieve = new GameObject[data.Count];

            // Sorted by progress ratio, highest first, so 8 of 10 (0.8) comes before 3 of 10
            // (0.3). The cast to float keeps the integer division from truncating the ratio.
            data.Sort((x, y) => ((float)y.actual / y.target).CompareTo((float)x.actual / x.target));
            for (int i = 0; i < data.Count; i++) {
                listAchieve[i] = Instantiate(cellAchieve);
                string desc = data[i].desc;
                listAchieve[i].GetComponent<melderia_achievement>().SetText(desc);
                listAchieve[i].GetComponent<melderia_achievement>().SetMoney(data[i].gold, data[i].koin);
                float actual = data[i].actual;
                float target = data[i].target;
                float percent = actual / target;
                listAchieve[i].GetComponent<melderia_achievement>().SetPercent(percent, actual, target);

                // Same lobby-icon lookup as the stats tab, with "yoker" as the fallback key.
                string lobbyIcon = "yoker";
                for (int j = 0; j < Global._G.listLobby.lobbies.Count; j++) {
                    if (Global._G.listLobby.lobbies[j].id == data[i].zoneId) {
                        lobbyIcon = Global._G.listLobby.lobbies[j].id.ToString();
                    }
                }
                listAchieve[i].GetComponent<melderia_achievement>().SetIcon("icon_lobby_" + lobbyIcon);

                // Status 1 gets the "NHẬN" label, which OnAchieveClick answers with a claim
                // request. Other statuses get "ĐI ĐẾN" only outside a game; inside one the
                // prefab's own label remains.
                if (data[i].status == 1) {
                    listAchieve[i].GetComponent<melderia_achievement>().SetBtnText("NHẬN");
                }
                if (data[i].status != 1 && !isInGame) {
                    listAchieve[i].GetComponent<melderia_achievement>().SetBtnText("ĐI ĐẾN");
                }
                // A copy of i is captured so each button's lambda refers to its own row. Capturing
                // i directly would hand every button the loop's final value.
                int index = i;
                listAchieve[i].GetComponent<melderia_achievement>().button.onClick.AddListener(() => OnAchieveClick(data[index]));
                listAchieve[i].transform.SetParent(contentAchi.transform, false);
            }
        }
    }

    /// <summary>
    /// On success, credits the global user with the reward. Server amounts are preferred, with a
    /// fall back to the amounts stored at click time: server koin 0 and stored 500 gives chip 500.
    /// A toast follows, and then a refetch of the achievements.
    /// </summary>
    void onGetAchievementBonusDone(int resultCode, Reward data) {
        string noti = string.Empty;
        if (resultCode == (int)ResultCode.SUCCESS) {
            int chip = data.koin > 0 ? data.koin : rewardChip;
            int gold = data.gold > 0 ? data.gold : rewardGold;

            Global._G.user.koin += chip;
            Global._G.user.gold += gold;

            string chipText = Ultility.FormatNumber(chip);
            string goldText = Ultility.FormatNumber(gold);

            noti = "Nhận thưởng thành công. Phần thưởng là ";

            // The message lists chips, then gold, joined by " - ", and leaves out any zero amount.
            if (chip > 0) {
                noti = noti + chipText + " " + Global._G.chipName;
                if (gold > 0)
                    noti = noti + " - " + goldText + " " + Global._G.goldName;
            } else {
                if (gold > 0)
                    noti = noti + goldText + " " + Global._G.goldName;
            }

            // Requested only after a successful claim.
            TemplateWarpRequestBuilder.getUserMessageCount();
        } else if (resultCode == (int)ResponseData.CODE.REWARD_FAIL) {
            noti = "Nhận thưởng thất bại";
        } else if (resultCode == (int)ResponseData.CODE.REWARD_TAKEN) {
            noti = "Bạn đã nhận thưởng";
        }

        UIHelper.Toast(noti);
        // Runs for every result code, so the tab is rebuilt whether or not the claim worked.
        TemplateWarpRequestBuilder.getUserAchievement();
    }

    /// <summary>
    /// Same filtering, sorting and layout as the achievements handler, but into the quest panel. It
    /// adds a done marker for status 2 and routes the buttons to OnQuestClick.
    /// </summary>
    void onGetDailyMissionDone(int resultCode, RootAchievement _data) {
        List<Achievement> list = new List<Achievement>();
        List<Achievement> data = new List<Achievement>();
        if (_data != null) {
            list = _data.data;

            List<Lobby> listAll = new List<Lobby>();
            RootLobby temp = Global._G.listLobby;
            foreach (var element in temp.lobbies) {
                if (System.Array.IndexOf(list_game.availableDisplayLobby, element.name) != -1) {
                    listAll.Add(element);
                }
            }
            listAll.Add(new Lobby { id = -1 });

            for (int i = 0; i < list.Count; i++) {
                for (int j = 0; j < listAll.Count; j++) {
                    if (list[i].zoneId == listAll[j].id) {
                        data.Add(list[i]);
                    }
                }
            }
        } else {
            resultCode = 4;
        }
        if (resultCode == (int)ResultCode.SUCCESS) {
            // listAchieve is shared with the achievements tab; when it is non-null, this panel's
            // children are destroyed and its height reset before rebuilding.
            if (listAchieve != null) {
                RectTransform rt = contentQuest.GetComponent(typeof(RectTransform)) as RectTransform;
                rt.sizeDelta = new Vector2(1151, 126);
                foreach (Transform child in contentQuest.transform) {
                    Destroy(child.gameObject);
                }
                listAchieve = null;
            }

            RectTransform _rt = contentQuest.GetComponent(typeof(RectTransform)) as RectTransform;
            _rt.sizeDelta = new Vector2(1151, 126 * data.Count);
            listAchieve = new GameObject[data.Count];

            data.Sort((x, y) => ((float)y.actual / y.target).CompareTo((float)x.actual / x.target));
            for (int i = 0; i < data.Count; i++) {
                listAchieve[i] = Instantiate(cellAchieve);
                string desc = data[i].desc;
                listAchieve[i].GetComponent<melderia_achievement>().SetText(desc);
                listAchieve[i].GetComponent<melderia_achievement>().SetMoney(data[i].gold, data[i].koin);
                float actual = data[i].actual;
                float target = data[i].target;
                float percent = actual / target;
                listAchieve[i].GetComponent<melderia_achievement>().SetPercent(percent, actual, target);

                string lobbyIcon = "yoker";
                for (int j = 0; j < Global._G.listLobby.lobbies.Count; j++) {
                    if (Global._G.listLobby.lobbies[j].id == data[i].zoneId) {
                        lobbyIcon = Global._G.listLobby.lobbies[j].id.ToString();
                    }
                }
                listAchieve[i].GetComponent<melderia_achievement>().SetIcon("icon_lobby_" + lobbyIcon);

                if (data[i].status == 1) {
                    listAchieve[i].GetComponent<melderia_achievement>().SetBtnText("NHẬN");
                }
                if (data[i].status != 1 && !isInGame) {
                    listAchieve[i].GetComponent<melderia_achievement>().SetBtnText("ĐI ĐẾN");
                }
                // Status 2 swaps the action button for the done marker.
                if (data[i].status == 2) {
                    listAchieve[i].GetComponent<melderia_achievement>().button.gameObject.SetActive(false);
                    listAchieve[i].GetComponent<melderia_achievement>().done.gameObject.SetActive(true);
                }
                int index = i;
                listAchieve[i].GetComponent<melderia_achievement>().button.onClick.AddListener(() => OnQuestClick(data[index]));
                listAchieve[i].transform.SetParent(contentQuest.transform, false);
            }
        }
    }

    /// <summary>
    /// Mirrors the achievement bonus handler, then refetches the daily missions instead of the
    /// achievements.
    /// </summary>
    void onGetDailyBonusDone(int resultCode, Reward data) {
        string noti = string.Empty;
        if (resultCode == (int)ResultCode.SUCCESS) {
            int chip = data.koin > 0 ? data.koin : rewardChip;
            int gold = data.gold > 0 ? data.gold : rewardGold;

            Global._G.user.koin += chip;
            Global._G.user.gold += gold;

            string chipText = Ultility.FormatNumber(chip);
            string goldText = Ultility.FormatNumber(gold);

            noti = "Nhận thưởng thành công. Phần thưởng là ";

            if (chip > 0) {
                noti = noti + chipText + " " + Global._G.chipName;
                if (gold > 0)
                    noti = noti + " - " + goldText + " " + Global._G.goldName;
            } else {
                if (gold > 0)
                    noti = noti + goldText + " " + Global._G.goldName;
            }

            TemplateWarpRequestBuilder.getUserMessageCount();
        } else if (resultCode == (int)ResponseData.CODE.REWARD_FAIL) {
            noti = "Nhận thưởng thất bại";
        } else if (resultCode == (int)ResponseData.CODE.REWARD_TAKEN) {
            noti = "Bạn đã nhận thưởng";
        }

        UIHelper.Toast(noti);
        TemplateWarpRequestBuilder.getDailyMission();
    }

    /// <summary>
    /// Only reports the result; nothing in the popup changes.
    /// </summary>
    void onChangeOwnerDone(int resultCode) {
        if (resultCode == (int)ResultCode.SUCCESS) {
            UIHelper.Toast("Chuyển chủ phòng thành công");
        } else {
            UIHelper.Toast("Chuyển chủ phòng thất bại");
        }

    }

    /// <summary>
    /// Applies only when the request succeeded and the profile on display is the local user's.
    /// Copies the fetched values into Global._G.user and refreshes the shown name. Passport and
    /// mobile come from the root object, the rest from data.user.
    /// </summary>
    void onGetUserInfoDone(int resultCode, RootUserInfo data) {
        if (resultCode == (int)ResultCode.SUCCESS && userInfo.user.id == Global._G.user.id) {
            Global._G.user.displayName = data.user.displayName;
            Global._G.user.gold = data.user.gold;
            Global._G.user.koin = data.user.koin;
            Global._G.user.avatar = data.user.avatar;
            Global._G.user.passport = data.passport;
            Global._G.user.mobile = data.mobile;
            Global._G.user.gender = data.user.gender;
            displayName.text = Global._G.user.displayName;
        }
    }
	
    /// <summary>
    /// The join sequence runs in three steps: a sub-game result triggers the lobby join, a lobby
    /// join triggers the subscription, and a subscription moves to the room list and hides this
    /// popup. Each step proceeds only on SUCCESS.
    /// </summary>
    void onSubGameDone(int resultCode) {
        // Joins the lobby that OnAchieveClick or OnQuestClick stored in Global._G.lobbyId.
        if (resultCode == (int)ResultCode.SUCCESS) {
            TemplateWarpRequestBuilder.joinLobby(new lobbyRequest()
            {
                lobbyId = Global._G.lobbyId,
            });
        }
    }

    public void onJoinLobbyDone(int resultCode)
    {
        if (resultCode == (int)ResultCode.SUCCESS)
        {
            TemplateWarpRequestBuilder.subscribeLobby(new lobbyRequest()
            {
                lobbyId = Global._G.lobbyId
            });
        }
    }

    public void onSubscribeLobbyDone(int resultCode, RootRoom data)
    {
        if (resultCode == (int)ResultCode.SUCCESS)
        {
            // Stores the room list before goRoom runs and re-registers list_game's listeners, then
            // hides. All of this runs only on success, so a failure leaves the popup open.
            Global._G.goChosser = true;
            Global._G.rootRoom = data;
            Debug.Log("JOIN LOBBY DONE");
            list_game.instance.goRoom();
            list_game.instance.addListener();
            popupTab.Hide();
        }
    }

    public void OnClose() {
        popupTab.Hide();
    }

    /// <summary>
    /// Does nothing when no list_game instance exists. Otherwise it re-registers that instance's
    /// listeners and requests the local user's info.
    /// </summary>
    public void OnHide() {
        if (list_game.instance != null) {
            list_game.instance.addListener();
            TemplateWarpRequestBuilder.getUserInfo(new userRequest() { userId = Global._G.user.id });
        }
    }

    /// <summary>
    /// Index 1 is stats, 2 is achievements and 3 is quests; index 0 needs no request. Each request
    /// is sent only while its flag is false. Stats use the displayed profile's id, and the other
    /// two send no id.
    /// </summary>
    public void tabhandle(int _index) {
        if (_index == 1 && !isGetUserStat) {
            TemplateWarpRequestBuilder.getUserStat(new userRequest() {
                userId = userInfo.user.id
            });
        }

        if (_index == 2 && !isGetUserAchi) {
            TemplateWarpRequestBuilder.getUserAchievement();
        }

        if (_index == 3 && !isGetUserQuest) {
            TemplateWarpRequestBuilder.getDailyMission();
        }
    }

    /// <summary>
    /// Stores the profile and fills in the avatar, name and balances; displayType depends on the
    /// stored value.
    /// </summary>
    public void displayInfo(RootUserInfo data) {
        userInfo = data;
        avatar.SetData(userInfo.user, false);
        displayName.text = data.user.displayName;
        // Colour channels run from 0 to 1, so 255 behaves as full white. Outside a room the existing
        // colour is kept.
        Color iconColor = iconGold.color;
        // Inside a room, chipType 1 shows gold with a dark-red icon tint (180/255 ≈ 0.71 red);
        // other chip types show koin.
        if(Global._G.currentRoom != null)
        {
            if (Global._G.currentRoom.room.chipType == 1)
            {
                asserts.text = Ultility.CoinToStringNoMark(data.user.gold);
                iconColor.r = 180f / 255f;
                iconColor.g = 0f;
                iconColor.b = 0f;
            }
            else
            {
                asserts.text = Ultility.CoinToStringNoMark(data.user.koin);
                iconColor.r = 255f;
                iconColor.g = 255f;
                iconColor.b = 255f;
            }
        }
        else
        {
            asserts.text = Ultility.CoinToStringNoMark(data.user.gold);
        }
        iconGold.color = iconColor;
        
        // The second balance shows koin only on the local user's profile outside a room; otherwise
        // its text object is deactivated.
        if (Global._G.user.id == data.user.id && Global._G.currentRoom == null) {
            asserts1.text = Ultility.CoinToStringNoMark(data.user.koin);
        } else {
            asserts1.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Update and change-password are hidden first and re-enabled only for the local user outside a
    /// game. The change-owner button is only ever hidden here, when not in game or not owner.
    /// </summary>
    public void displayType(bool isIngame, bool isOwner = false) {
        isInGame = isIngame;
        btnUpdate.gameObject.SetActive(false);
        btnChangePass.gameObject.SetActive(false);
        if (!isIngame || !isOwner) {
            btnChangeOwner.gameObject.SetActive(false);
        }
        if (userInfo.user.id == Global._G.user.id) {
            btnAddFriend.gameObject.SetActive(false);
            btnDeleteFriend.gameObject.SetActive(false);
            btnUpdate.gameObject.SetActive(isInGame ? false : true);
            btnChangePass.gameObject.SetActive(isInGame ? false : true);
            // Local user gets all four tabs in a four-cell layout; anyone else gets only the info
            // and stats tabs in two cells.
            popupTab.tabs[0].gameObject.SetActive(true);
            popupTab.tabs[1].gameObject.SetActive(true);
            popupTab.tabs[2].gameObject.SetActive(true);
            popupTab.tabs[3].gameObject.SetActive(true);
            popupTab.SetCellSize(4);
        } else {
            popupTab.tabs[0].gameObject.SetActive(true);
            popupTab.tabs[1].gameObject.SetActive(true);
            popupTab.tabs[2].gameObject.SetActive(false);
            popupTab.tabs[3].gameObject.SetActive(false);
            popupTab.SetCellSize(2);

            if (userInfo.isFriend) {
                btnAddFriend.gameObject.SetActive(false);
                btnDeleteFriend.gameObject.SetActive(true);
                // Listeners are removed first so reopening the popup doesn't stack handlers. The
                // lambda reads userInfo at click time, so it targets whichever profile is shown
                // then.
                btnDeleteFriend.onClick.RemoveAllListeners();
                btnDeleteFriend.onClick.AddListener(() => DeleteFriend(userInfo.user.id));
            } else {
                btnAddFriend.gameObject.SetActive(true);
                btnDeleteFriend.gameObject.SetActive(false);
                btnAddFriend.onClick.RemoveAllListeners();
                btnAddFriend.onClick.AddListener(() => AddFriend(userInfo.user.id));
            }
        }
    }

    /// <summary>
    /// Opens the popup on the given tab index, 0 by default.
    /// </summary>
    public void OnShow(int index = 0) {
        popupTab.Show(index);
    }

    public void AddFriend(int userId) {
        TemplateWarpRequestBuilder.addFriends(new friendRequest() {
            friendId = userId
        });
    }

    public void DeleteFriend(int userId) {
        TemplateWarpRequestBuilder.deleteFriend(new friendRequest() {
            friendId = userId
        });
    }

    /// <summary>
    /// Status 1 sends a claim and remembers the reward amounts for onGetAchievementBonusDone.
    /// Storing them after sending still works, because the reply is handled in a later Update
    /// through the queue. Otherwise, and only outside a game, it points the global lobby at the
    /// achievement's zone and asks for the sub-game.
    /// </summary>
    public void OnAchieveClick(Achievement data) {
        if (data.status == 1) {
            TemplateWarpRequestBuilder.claimAchievementBonus(new idRequest() {
                id = data.id
            });
            rewardChip = data.koin;
            rewardGold = data.gold;
        }
        else {
            if (!isInGame){
            Global._G.lobbyId = data.zoneId;
            Global._G.lobbyName = string.Empty;
            // The last matching lobby wins. gameId changes only on a match, so the previous value
            // stays until the fallback below replaces it.
            for (int j = 0; j < Global._G.listLobby.lobbies.Count; j++) {
                if (Global._G.listLobby.lobbies[j].id == Global._G.lobbyId) {
                    Global._G.lobbyName = Global._G.listLobby.lobbies[j].name;
                    Global._G.gameId = Global._G.listLobby.lobbies[j].gameId;
                }
            }

            //Neu ID của game không có thì sẽ lấy random 1 game.
            if (string.IsNullOrEmpty(Global._G.lobbyName)) {
                //Random lobby
                Lobby lobby = Global._G.listLobby.lobbies.OrderBy(x => System.Guid.NewGuid()).FirstOrDefault();
                Global._G.lobbyId = lobby.id;
                Global._G.gameId = lobby.gameId;
                Global._G.lobbyName = lobby.name;
            }

            // The reply reaches onSubGameDone, which continues the join chain.
            TemplateWarpRequestBuilder.getSubGame(new gameRequest() {
                gameId = Global._G.gameId
            });
            }        
        }
    }

    /// <summary>
    /// Same as OnAchieveClick, but claims through claimDailyQuestBonus, whose reply goes to
    /// onGetDailyBonusDone.
    /// </summary>
    public void OnQuestClick(Achievement data) {
        if (data.status == 1) {
            TemplateWarpRequestBuilder.claimDailyQuestBonus(new idRequest() {
                id = data.id
            });
            rewardChip = data.koin;
            rewardGold = data.gold;
        }
        else {
            if (!isInGame){
                Global._G.lobbyId = data.zoneId;
                Global._G.lobbyName = string.Empty;
                for (int j = 0; j < Global._G.listLobby.lobbies.Count; j++) {
                    if (Global._G.listLobby.lobbies[j].id == Global._G.lobbyId) {
                        Global._G.lobbyName = Global._G.listLobby.lobbies[j].name;
                        Global._G.gameId = Global._G.listLobby.lobbies[j].gameId;
                    }
                }

                //Neu ID của game không có thì sẽ lấy random 1 game.
                if (string.IsNullOrEmpty(Global._G.lobbyName)) {
                    //Random lobby
                    Lobby lobby = Global._G.listLobby.lobbies.OrderBy(x => System.Guid.NewGuid()).FirstOrDefault();
                    Global._G.lobbyId = lobby.id;
                    Global._G.gameId = lobby.gameId;
                    Global._G.lobbyName = lobby.name;
                }

                TemplateWarpRequestBuilder.getSubGame(new gameRequest() {
                    gameId = Global._G.gameId
                });
            }
        }
    }

    /// <summary>
    /// Targets the profile on display; the reply is reported by onChangeOwnerDone.
    /// </summary>
    public void OnChangeOwner() {
		TemplateWarpRequestBuilder.changeOwner(new userRequest() { userId = userInfo.user.id });
	}

    /// <summary>
    /// Shows the update panel with its title, then calls that panel's displayInfo.
    /// </summary>
    void OnUpdate() {
        updateGroup.pm.Show("Cập nhật thông tin");
        updateGroup.displayInfo();
    }

    /// <summary>
    /// Shows the change-password panel with its title, then calls its OnClear.
    /// </summary>
    void OnChangePass() {
        changepassGroup.pm.Show("Thay đổi mật khẩu");
        changepassGroup.OnClear();
    }




}
