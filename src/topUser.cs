/*
 * Shows a leaderboard screen with one tab per ranking: tab 0 ranks by gold, tab 1 by level, and
 * tabs 2 to 13 each rank one game. Network results arrive through delegates set on
 * TemplateWarpClient._wc. Each delegate only queues a call, and Update runs the queued calls
 * inside Unity's frame loop. Each tab's response is cached in listTopUser and flagged in
 * loadedData, so revisiting a tab redraws from cache. isLoadingData allows one pending request at
 * a time, which keeps a response stored under the tab that asked for it. Clicking any row requests
 * that user's info, which opens the popup, and leaving the scene clears the delegates.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using System.Globalization;
using System;

public class topUser : MonoBehaviour
{
    /// <summary>
    /// Filled by the lambdas in addListener and emptied by Update each frame; it is static, so it
    /// is shared by every instance of this class.
    /// </summary>
    public static readonly Queue<System.Action> ExecuteOnMainThread = new Queue<System.Action>();

    public GameObject Canvas;
    public GameObject hudGroup;
    public GameObject contentTitle;
    public GameObject contentTopUser;
    public Button cellTopUser;
    public Button myPosition;
    public popup_userInfo popupUserInfo;
    public GameObject popup;
    public Button title;
    public Button btnBack;

    /// <summary>
    /// One button per title, at the same index as listTitle and the tab numbers used by tabHandle.
    /// </summary>
    private Button[] listTabTitle;
    private Button[] listTabCell;
    /// <summary>
    /// Cached ranking per tab, valid only where loadedData holds true at the same index.
    /// </summary>
    private RootTopUser[] listTopUser;
    /// <summary>
    /// Indexed by tab number minus 2, because tabs 0 and 1 are the overall rankings and have no
    /// game id.
    /// </summary>
    private int[] listGameId;
    private string[] listTitle;
    private bool[] loadedData;
    private Image[] starCell;
    /// <summary>
    /// The tab whose response onTopUserDone stores; it changes only while no request is pending.
    /// </summary>
    private int currentTab;
    private bool isLoadingData;
    /// <summary>
    /// Unscaled width of a ranking row's level bar, used to size the player's own bar; it is set
    /// only when a game tab builds at least one row.
    /// </summary>
    private float currentSizeTab2;

    void Start()
    {
        // Twelve ids for tabs 2 to 13, in the same order as the titles from index 2; tab 5, for
        // example, reads listGameId[3], PHOM_SOLO, matching "TOP PHỎM SOLO".
        listGameId = new int[] { (int)GameId.TLMNDL, (int)GameId.TLMNDL_SOLO, (int)GameId.PHOM, (int)GameId.PHOM_SOLO, (int)GameId.SAM, (int)GameId.SAM_SOLO, (int)GameId.BACAY, (int)GameId.BACAY_GA, (int)GameId.LIENG, (int)GameId.MAUBINH, (int)GameId.XOCDIA, (int)GameId.BAUCUA };
        listTitle = new string[] { "TOP ĐẠI GIA", "TOP CAO THỦ", "TOP TLMN", "TOP TLMN SOLO", 
                                   "TOP PHỎM", "TOP PHỎM SOLO", "TOP SÂM", "TOP SÂM SOLO", 
								   "TOP 3 CÂY", "TOP 3 CÂY GÀ", "TOP LIÊNG", "TOP MẬU BINH", 
								   "TOP XÓC ĐĨA", "TOP BẦU CUA", };

        // Both arrays have one slot per title, 14 in all.
        loadedData = new bool[listTitle.Length];
        listTopUser = new RootTopUser[listTitle.Length];
        for (int i = 0; i < loadedData.Length; i++)
        {
            loadedData[i] = false;
        }
        isLoadingData = false;

		// Delegates are set before initTitle sends the first request, so its response has a
		// handler waiting.
		addListener ();

        btnBack.onClick.AddListener (delegate {
            OnBack();
        });
            
        initTitle();

		UIHelper.Init (Canvas);
    }
    void Update() {

        // Keeps draining until the queue is empty, so every queued response is handled within the
        // same frame.
        while (ExecuteOnMainThread.Count > 0)
        {
            ExecuteOnMainThread.Dequeue()();
        }
    }
	void addListener() {
        // Assigning replaces any delegate already set on the shared client; the lambdas defer the
        // real handlers to Update through the queue.
        TemplateWarpClient._wc.onGetUserInfoDone = (int status, RootUserInfo data) => { ExecuteOnMainThread.Enqueue(() => onGetUserInfoDone(status, data)); };
        TemplateWarpClient._wc.onTopUserDone = (int status, RootTopUser data) => { ExecuteOnMainThread.Enqueue(() => onTopUserDone(status, data)); };

	}

	void removeListener() {

        // Cleared on leaving so the client stops calling into this screen once its scene is gone.
        TemplateWarpClient._wc.onGetUserInfoDone = null;
        TemplateWarpClient._wc.onTopUserDone = null;

	}

    #region response warp
    void onGetUserInfoDone(int resultCode, RootUserInfo data)
    {
        // On any other result code no popup opens and nothing is shown.
        if (resultCode == (int)ResultCode.SUCCESS)
        {
            popupUserInfo.displayInfo(data);
            popupUserInfo.displayType(false, false);
            popupUserInfo.OnShow(0);
        }
    }
    void onTopUserDone(int resultCode, RootTopUser data)
    {
        // Cleared on every result code, so tabs unlock even after a failure; loadedData stays
        // false in that case, and the next click on the tab requests it again.
        isLoadingData = false;
        if (resultCode == (int)ResultCode.SUCCESS)
        {
            // currentTab cannot change while isLoadingData is set, so this slot is the tab that
            // sent the request.
            listTopUser[currentTab] = data;
            loadedData[currentTab] = true;
            initTopUser(currentTab);
        }
    }
    #endregion
	void OnGotoScene(string _sceneName)
	{
        // The scene change takes effect after this frame, so removeListener below still runs.
        SceneManager.LoadScene(_sceneName);

		removeListener();
	}

	void OnBack()
	{
        SceneManager.LoadScene("list_game");
		removeListener();
	}

    /// <summary>
    /// When started as a coroutine, this returns to list_game after a 0.5-second wait; it does not
    /// clear the delegates.
    /// </summary>
    IEnumerator OnGoBack()
    {
        yield return new WaitForSeconds(0.5f);
        SceneManager.LoadScene("list_game");
    }

	void initTitle() {

        int titleLength = listTitle.Length;
        
        RectTransform trans_content = contentTitle.GetComponent(typeof(RectTransform)) as RectTransform;

        // The prefab width is taken as the width of one tab; for example, 200 wide times 14 titles
        // gives 2800.
        trans_content.sizeDelta = new Vector2(trans_content.sizeDelta.x * titleLength, trans_content.sizeDelta.y);

        listTabTitle = new Button[titleLength];
        for (int i = 0; i < titleLength; i++)
		{
			// A copy per pass, so each click listener captures its own tab number rather than the
			// loop variable.
			int index = i;
			listTabTitle[i] = Instantiate (title);
			
			listTabTitle[i].transform.SetParent(contentTitle.transform, false);

            listTabTitle[i].onClick.AddListener (delegate {
                tabHandle (index);
            });
            
			listTabTitle[i].GetComponent<melderia_title>().text.text = listTitle[index];

			// The title child is hidden on the selected tab and shown on the others; tab 0 starts
			// selected.
			if(i == 0) {

                listTabTitle[i].GetComponent<melderia_title>().title.gameObject.SetActive(false);

			}
			else {

                listTabTitle[i].GetComponent<melderia_title>().title.gameObject.SetActive(true);
			}
		}

        currentTab = 0;

        // The first load is tab 0, the gold ranking, matching currentTab = 0 and the tab 0 branch
        // in tabHandle.
        isLoadingData = true;
        TemplateWarpRequestBuilder.getTopGold(new idRequest(){
            id = Global._G.user.id
        });
	}
	
	void tabHandle(int index) {

		
		// The highlight moves before the loading check, so it changes even when the switch below
		// is refused.
		for (int i = 0; i < listTabTitle.Length; i++) {

			if(i == index) {

                listTabTitle[i].GetComponent<melderia_title>().title.gameObject.SetActive(false);
			}
			else {

                listTabTitle[i].GetComponent<melderia_title>().title.gameObject.SetActive(true);
			}
		}

		// Only one request is in flight at a time; a click during loading gets a toast and keeps
		// the current data.
		if (!isLoadingData)
        {
            currentTab = index;
            if (loadedData[index])
            {
                initTopUser(index);
            }
            else
            {
                isLoadingData = true;

                // Tab 0 sends the player's id with the gold request, tab 1 sends no parameters,
                // and every other tab asks for one game's ranking.
                if (index == 0)
                {
                    TemplateWarpRequestBuilder.getTopGold(new idRequest()
                    {
                        id = Global._G.user.id
                    });
                }
                else if (index == 1)
                {
                    TemplateWarpRequestBuilder.getTopLevel();
                }
                else
                {
                    // For example, tab 2 reads listGameId[0], TLMNDL.
                    int tabGameId = listGameId[index-2];

                    TemplateWarpRequestBuilder.getTopLevelByGame(new getTopRequest()
                    {
                        zone_id = tabGameId
                    });
                }
            }
        }
        else
        {  
            UIHelper.Toast("Đang xử lý dữ liệu, vui lòng không chuyển tab", -130);
        }
	}
    void initTopUser(int index)
    {
        RootTopUser data = listTopUser[index];

        // The content height was multiplied by the previous row count, so it is divided back
        // first. For example, a base of 100 with 20 rows became 2000, and 2000 / 20 restores 100
        // before the new count is applied.
        if (listTabCell != null && listTabCell.Length > 0)
        {
            //set lại kích thước content khi tạo lại bảng top
            RectTransform trans_content2 = contentTopUser.GetComponent(typeof(RectTransform)) as RectTransform;
            trans_content2.sizeDelta = new Vector2(trans_content2.sizeDelta.x, trans_content2.sizeDelta.y / listTabCell.Length);

            //xóa bảng top cũ
            foreach (Transform child in contentTopUser.transform) {
                Destroy(child.gameObject);            
            }
            listTabCell = null;
        }
        
        RectTransform trans_content = contentTopUser.GetComponent(typeof(RectTransform)) as RectTransform;
        if (trans_content != null)
            trans_content.sizeDelta = new Vector2(trans_content.sizeDelta.x, trans_content.sizeDelta.y * Mathf.Max(1, data.topUsers.Count));

        listTabCell = new Button[data.topUsers.Count];
        for (int i = 0; i < data.topUsers.Count; i++)
        {
            // Captured by the click listener, so each row requests its own user.
            int _index = i;

            listTabCell[i] = Instantiate(cellTopUser);

            listTabCell[i].transform.SetParent(contentTopUser.transform,false);

            listTabCell[i].onClick.AddListener (delegate {
                GetUserInfo( data.topUsers[_index].id);
            });

            listTabCell[i].GetComponent<melderia_topuser>().displayName.text = data.topUsers[_index].displayName;
            // Tabs 0 and 1 show gold and hide the game group; game tabs show level, an experience
            // bar and achievement badges instead.
            if (index < 2)
            {
                listTabCell[i].GetComponent<melderia_topuser>().gameGroup.SetActive(false);
                listTabCell[i].GetComponent<melderia_topuser>().gold.text = Ultility.CoinToStringNoMark(data.topUsers[_index].gold) + " " + Global._G.goldName;
            }
            else
            {
                listTabCell[i].GetComponent<melderia_topuser>().gold.text = string.Empty;
                listTabCell[i].GetComponent<melderia_topuser>().level.text = "Level " + data.topUsers[_index].level;

                RectTransform currentLevel = listTabCell[i].GetComponent<melderia_topuser>().levelBar.GetComponent(typeof(RectTransform)) as RectTransform;

                // Read from the freshly made row before it is scaled, so it holds the prefab bar
                // width for the player's row.
                currentSizeTab2 = currentLevel.sizeDelta.x;

                // For example, exp 30 and target 120 give 0.25, so the bar becomes a quarter of
                // its width and the text reads "25%". Exp 150 and target 100 give 1.5, which is
                // capped at 1, so the text reads "100%".
                var per = (float)data.topUsers[_index].exp  / (float)data.topUsers[_index].target;
                var per100 = Math.Floor(per * 100);

				if (per > 1f)
					per = 1f;
                // Under 1% the bar is hidden rather than drawn at a sliver of its width.
                if(per100 == 0)
                {
                    listTabCell[i].GetComponent<melderia_topuser>().levelBar.SetActive(false);
                }
                else
                {
                    currentLevel.sizeDelta = new Vector2(currentLevel.sizeDelta.x * per, currentLevel.sizeDelta.y);
                }
                listTabCell[i].GetComponent<melderia_topuser>().currentText.text = Math.Floor(per * 100) + "%";

                //Thanh tich
                if (data.topUsers[i].archs != null && data.topUsers[i].archs.Count > 0)
                {
                    List<Arch> achievementList = data.topUsers[i].archs;

                    // Three achievement tracks, each with six thresholds; a badge's level is one
                    // more than the highest threshold index reached.
                    int[][] dbAchievement = new int[3][];

                    int typeAchievement = 1;

                    // Track 0 with actual 60 passes 5 (level 2) and 50 (level 3) but not 500, so
                    // its level is 3. Threshold index 0 is never tested, so anything under the
                    // second value stays at level 1; the highest level is 6.
                    for (int j = 0; j < 3; j++)
                    {
                        if (j == 0)
                        {
                            dbAchievement[j] = new int[] { 0, 5, 50, 500, 5000, 10000 };
                        }
                        else if (j == 1)
                        {
                            dbAchievement[j] = new int[] { 0, 5, 25, 250, 2500, 5000 };
                        }
                        else if (j == 2)
                        {
                            dbAchievement[j] = new int[] { 0, 1, 5, 10, 100, 500 };
                        }
                    }

                    for (int ii = 0; ii < 3; ii++)
                    {
                        typeAchievement = 1;
                        for (int jj = 1; jj < dbAchievement[ii].Length; jj++)
                        {
                            // Entries are matched to tracks by list position; a missing or null
                            // entry leaves that badge at level 1.
                            if (achievementList.Count >= ii + 1 && achievementList[ii] != null && achievementList[ii].actual >= dbAchievement[ii][jj])
                            {
                                typeAchievement = jj + 1;
                            }
                        }

                        // Copies so the click closure keeps this pass's level and track rather
                        // than the loop's final values.
                        int typeAchievementCopy = typeAchievement;
                        int achievementIndex = ii;

						int type = ii + 1;

						// A click handler is added only where data exists, but the sprite below is
						// set for all three badges.
						if (achievementList.Count >= ii +1 && achievementList[ii] != null) {

							listTabCell[i].GetComponent<melderia_topuser>().achievement[ii].onClick.AddListener (delegate {
							    initToastAchievement(achievementList[achievementIndex].type, typeAchievementCopy);
							});
						}

                        Image achi = listTabCell[i].GetComponent<melderia_topuser>().achievement[ii].GetComponent<Image>();
                        // The sprite key is "track_level", for example "1_3" for track 0 at level
                        // 3.
                        achi.sprite = ImageSheet.instance.otherDics[type + "_" + typeAchievement];
                    }
                }
            }
            

            // The row's avatar is built from the ranking entry and marked as not the viewer's own.
            UserData user = new UserData();
            user.id = data.topUsers[_index].id;
            user.displayName = data.topUsers[_index].displayName;
            user.avatar = data.topUsers[_index].avatar;
            user.allLevel = data.topUsers[_index].allLevel;
            user.owner = false;
            listTabCell[i].GetComponent<melderia_topuser>().avatar.SetData(user, false);
            
            // Positions up to 3 use the "stt_1" to "stt_3" icons; other positions hide the icon
            // and show the number as text.
            if (data.topUsers[_index].position <= 3)
            {
                
                listTabCell[_index].GetComponent<melderia_topuser>().position.sprite = ImageSheet.instance.iconDics["stt_" + data.topUsers[_index].position.ToString()];
            }
            else
            {
                Image pos = listTabCell[i].GetComponent<melderia_topuser>().position;
                pos.enabled = false;

                string position = data.topUsers[_index].position.ToString();
                if (data.topUsers[_index].position > 1000)
                {
                    // Positions over 1000 go through Ultility.FormatNumber instead of plain
                    // ToString.
                    position = Ultility.FormatNumber(data.topUsers[_index].position);
                }
                listTabCell[_index].GetComponent<melderia_topuser>().tPosition.text = position;
            }
        }


        // The player's row is a single object reused across tabs, so each field is set in both
        // branches to clear what an earlier tab left.
        RectTransform currentLevel2 = myPosition.GetComponent<melderia_topuser>().levelBar.GetComponent(typeof(RectTransform)) as RectTransform;

        myPosition.GetComponent<melderia_topuser>().displayName.text = data.myPosition.displayName;
        if (index < 2)
        {
            myPosition.GetComponent<melderia_topuser>().gameGroup.SetActive(false);
            myPosition.GetComponent<melderia_topuser>().gold.text = Ultility.CoinToStringNoMark(data.myPosition.gold) + " " + Global._G.goldName;
            
        }
        else {
            // Shown again because an overall tab may have hidden it.
            myPosition.GetComponent<melderia_topuser>().gameGroup.SetActive(true);
            myPosition.GetComponent<melderia_topuser>().gold.text = string.Empty;
            myPosition.GetComponent<melderia_topuser>().level.text = "Level " + data.myPosition.level;
            
            // Same percentage rule as the ranking rows. The bar width comes from currentSizeTab2,
            // since this object's bar keeps its size from tab to tab.
            var per = (float)data.myPosition.exp / (float)data.myPosition.target;
            var per100 = Math.Floor(per * 100);

            if (per > 1f)
                per = 1f;
            if (per100 == 0)
            {
                myPosition.GetComponent<melderia_topuser>().levelBar.SetActive(false);
            }
            else
            {
                // Scaled from the width saved in currentSizeTab2, because this bar may already have
                // been shrunk by an earlier tab.
                currentLevel2.sizeDelta = new Vector2(currentSizeTab2 * per, currentLevel2.sizeDelta.y);
                // Reactivated because an earlier tab under 1% may have hidden it.
                myPosition.GetComponent<melderia_topuser>().levelBar.SetActive(true);
            }

            myPosition.GetComponent<melderia_topuser>().currentText.text = Math.Floor(per * 100) + "%";

            // Resets every badge to level 1 and drops its click handler first, so a tab with no
            // achievement data does not keep badges from the previous tab.
            for (int i = 0; i < 3; i++)
            {
                Image achi = myPosition.GetComponent<melderia_topuser>().achievement[i].image;
                achi.sprite = ImageSheet.instance.otherDics[(i + 1) + "_" + 1];
                myPosition.GetComponent<melderia_topuser>().achievement[i].onClick.RemoveAllListeners();
            }

            if (data.myPosition.archs != null && data.myPosition.archs.Count > 0)
            {
                List<Arch> achievementList = data.myPosition.archs;

                int[][] dbAchievement = new int[3][];

                int typeAchievement = 1;

                for (int j = 0; j < 3; j++)
                {
                    if (j == 0)
                    {
                        dbAchievement[j] = new int[] { 0, 5, 50, 500, 5000, 10000 };
                    }
                    else if (j == 1)
                    {
                        dbAchievement[j] = new int[] { 0, 5, 25, 250, 2500, 5000 };
                    }
                    else if (j == 2)
                    {
                        dbAchievement[j] = new int[] { 0, 1, 5, 10, 100, 500 };
                    }
                }

                for (int ii = 0; ii < 3; ii++)
                {
                    typeAchievement = 1;
                    for (int jj = 1; jj < dbAchievement[ii].Length; jj++)
                    {
                        if (achievementList.Count >= ii+1 && achievementList[ii] != null && achievementList[ii].actual >= dbAchievement[ii][jj])
                        {
                            typeAchievement = jj + 1;
                        }
                    }

                    int typeAchievementCopy = typeAchievement;
                    int achievementIndex = ii;

                    int type = ii + 1;

                    if (achievementList.Count >= ii + 1 && achievementList[ii] != null)
                    {
						myPosition.GetComponent<melderia_topuser>().achievement[ii].onClick.AddListener (delegate {
							initToastAchievement(achievementList[achievementIndex].type, typeAchievementCopy);
						});

					}

                    Image achi = myPosition.GetComponent<melderia_topuser>().achievement[ii].GetComponent<Image>();
                    achi.sprite = ImageSheet.instance.otherDics[type + "_" + typeAchievement];
                }

            }
        }
        
                // The player's own avatar comes from the logged-in user rather than the ranking
                // entry.
                myPosition.GetComponent<melderia_topuser>().avatar.SetData(Global._G.user, false);

        if (data.myPosition.position <= 3)
        {
            // Re-enabled and the text cleared because an earlier tab may have shown a numeric
            // position.
            myPosition.GetComponent<melderia_topuser>().position.enabled = true;
            myPosition.GetComponent<melderia_topuser>().tPosition.text = string.Empty;
            myPosition.GetComponent<melderia_topuser>().position.sprite = ImageSheet.instance.iconDics["stt_" + data.myPosition.position.ToString()];
        }
        else
        {
            Image pos = myPosition.GetComponent<melderia_topuser>().position;
            pos.enabled = false;

            string position = data.myPosition.position.ToString();
            if (data.myPosition.position > 1000)
            {
                // The position is shown in whole thousands, rounded, with a K suffix; for example,
                // 12345 becomes 12.345 and then "12K", and 2600 becomes "3K".
                position = (data.myPosition.position / 1000.0).ToString("0", new CultureInfo("vi-VN")).Replace(",", ".") + "K";
            }
            myPosition.GetComponent<melderia_topuser>().tPosition.text = position;
        }

        myPosition.gameObject.SetActive(true);

		// Old listeners are dropped so a click requests only the current tab's entry.
		myPosition.onClick.RemoveAllListeners();
		myPosition.onClick.AddListener (delegate {
            GetUserInfo(data.myPosition.id);
        });
    }


    void initToastAchievement(int _type, int _level)
    {
        // _type must be a key in the achievement name dictionary. Level values come from the badge
        // computation, 1 to 6, and name the level names 0 to 5.
        var res = "Cao thủ " + listAchievementName.achiDic[_type] + "\n";
        res += "Cấp độ \"" + listAchievementType.typeDic[_level - 1] + "\"";

        UIHelper.Toast(res);
    }

    /// <summary>
    /// The reply comes back through onGetUserInfoDone by way of the main-thread queue, and opens
    /// the user info popup on success.
    /// </summary>
    void GetUserInfo(int userId)
    {
        TemplateWarpRequestBuilder.getUserInfo(new userRequest()
        {
            userId = userId
        });
    }
}
