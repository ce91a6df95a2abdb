/*
 * Drives the player profile screen. It has an info tab that lists statistics per game, an avatar
 * tab with a grid of avatars to choose from, and buttons that open the update-info and
 * change-password popups. Start registers three callbacks on the shared TemplateWarpClient._wc,
 * builds the avatar grid and asks for user info and stats. Each reply is queued and handled in
 * Update, where it writes into Global._G.user and the on-screen fields. Choosing an avatar sends a
 * request, and only a successful reply copies the choice into Global._G.user and moves the
 * selection frame. Going back starts the scene load and then clears the callbacks.
 */
using System;
using System.Collections.Generic;
using MsgPack;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public enum SortingType {
	ByCard,
	ByFace
}

public class usercp : MonoBehaviour {

    // canvas con
    public GameObject Canvas, hudGroup;
    public GameObject tabInfo, tabAva, avaContent, Rect, cellStat, contentStat;
	public _PopupMessage updateGroup;
	public update updateIns;
	public _PopupMessage changepassGroup;
	public changepass changepassIns;
    public _PlayerScript avaGroup;
    public Image star, InfoPress, AvaPress;
    public Button btnBack, btnUpdate, btnChangePass, titleInfo, titleAva, avaCell;

	public Text displayName, userId, chip, gold;


    /// <summary>
    /// A single frame instance that is moved onto whichever avatar button matches the current
    /// avatar.
    /// </summary>
    GameObject rectChose;
    /// <summary>
    /// The avatar waiting for confirmation; it is copied into Global._G.user only when the server
    /// reports success.
    /// </summary>
    string selectedAva;
    /// <summary>
    /// Parallel to avaImage by index, so avaChose[i] shows avaImage[i].
    /// </summary>
    Button[] avaChose;
    GameObject[] listStat;
    Image[] starCell;

    //danh sach avatar
    string[] avaImage = {"1", "f1", "f2", "f3", "f4", "f5", "m1",
        "m2", "m3", "m4"
    };


    // Use this for initialization
    void Start() {
        // The listeners are set before the two requests below, so their replies are not missed,
        // and UIHelper is given the canvas before any toast can be shown.
        addListener();
        UIHelper.Init(Canvas);
        btnBack.onClick.AddListener(() => OnBack());
        btnUpdate.onClick.AddListener(() => OnUpdate());
        btnChangePass.onClick.AddListener(() => OnChangePass());
        titleInfo.onClick.AddListener(() => TabHandle("info"));
        titleAva.onClick.AddListener(() => TabHandle("ava"));
        initAvatar();
        userRequest user = new userRequest();
        user.userId = Global._G.user.id;
        TemplateWarpRequestBuilder.getUserInfo(user);
        TemplateWarpRequestBuilder.getUserStat(user);
    }

    //event hook
    public static readonly Queue<Action> ExecuteOnMainThread = new Queue<Action>();
    // Update is called once per frame
    void Update() {
        // Same deferral pattern as the update popup, but this static queue is separate from that
        // one.
        while (ExecuteOnMainThread.Count > 0) {
            ExecuteOnMainThread.Dequeue().Invoke();
        }
    }

    void addListener() {
        // These assignments replace existing handlers. The get-info request that the update popup
        // sends after a successful save also lands in onGetUserInfoDone while this screen is
        // registered.
        TemplateWarpClient._wc.onGetUserInfoDone = (int status, RootUserInfo data) => ExecuteOnMainThread.Enqueue(() => onGetUserInfoDone(status, data));
        TemplateWarpClient._wc.onGetUserStatDone = (int status, RootStat data) => ExecuteOnMainThread.Enqueue(() => onGetUserStatDone(status, data));
        TemplateWarpClient._wc.onUpdateAvatarDone = (int status) => ExecuteOnMainThread.Enqueue(() => onUpdateAvatarDone(status));
    }

    void removeListener() {
        TemplateWarpClient._wc.onGetUserInfoDone = null;
        TemplateWarpClient._wc.onGetUserStatDone = null;
        TemplateWarpClient._wc.onUpdateAvatarDone = null;
    }
    /// <summary>
    /// A failed reply changes nothing. passport and mobile come from the top level of the reply,
    /// the other fields from data.user.
    /// </summary>
    void onGetUserInfoDone(int resultCode, RootUserInfo data) {

        if (resultCode == (int)ResultCode.SUCCESS) {
			Global._G.user.displayName = data.user.displayName;
			Global._G.user.gold = data.user.gold;
			Global._G.user.koin = data.user.koin;
			Global._G.user.avatar = data.user.avatar;
            Global._G.user.passport = data.passport;
            Global._G.user.mobile = data.mobile;
			Global._G.user.gender = data.user.gender;
			displayName.text = Global._G.user.displayName;
			userId.text = "ID:" + Global._G.user.id;
			gold.text = Ultility.FormatNumber(Global._G.user.gold);
			chip.text = Ultility.FormatNumber(Global._G.user.koin);
            avaGroup.SetData(Global._G.user, false);
        }
    }

    /// <summary>
    /// _data.data is read before the result check, so the callback must pass a non-null RootStat
    /// even when the request fails.
    /// </summary>
    void onGetUserStatDone(int resultCode, RootStat _data) {
        List<Stat> data = _data.data;
        if (resultCode == (int)ResultCode.SUCCESS) {
            tabInfo.SetActive(true);
            // On a second reply the old cells are destroyed first; Unity removes them at the end
            // of the frame, after the new cells have been added.
            if (listStat != null && listStat.Length > 0) {
                RectTransform Rt = contentStat.GetComponent(typeof(RectTransform)) as RectTransform;
                Rt.sizeDelta = new Vector2(903, 100);
                foreach (Transform child in contentStat.transform) {
                    UnityEngine.Object.Destroy(child.gameObject);
                }
                listStat = null;
            }
            RectTransform rt = contentStat.GetComponent(typeof(RectTransform)) as RectTransform;
            // Each cell is 100 units tall, so four stats give a content size of 903 by 400.
            rt.sizeDelta = new Vector2(903, 100 * data.Count); // 100 = cao cell
            listStat = new GameObject[data.Count];
            // Row j holds the thresholds for badge j. A badge's level is one more than the index
            // of the highest threshold reached: an actual of 60 in row 0 passes 0, 5 and 50, so k
            // is 2 and the level is 3, and 10000 or more gives level 6.
            int[][] levels = new int[][] {
                    new int[] { 0, 5, 50, 500, 5000, 10000 },   //thang
				new int[] { 0, 5, 25, 250, 2500, 5000 },    //chan
				new int[] { 0, 1, 5, 10, 100, 500 }         //win ca
			};
            // Sorts in descending order, so the stat with the highest level comes first in the
            // list.
            data.Sort((x, y) => y.level.CompareTo(x.level));
            for (int i = 0; i < data.Count; i++) {
                listStat[i] = Instantiate(cellStat);
                // When no lobby id matches zoneId the key falls back to "TLMNDL"; otherwise it is
                // the numeric lobby id, and if several lobbies match, the last one wins.
                string gamename = "TLMNDL";
                for (int j = 0; j < Global._G.listLobby.lobbies.Count; j++) {
                    if (Global._G.listLobby.lobbies[j].id == data[i].zoneId) {
                        gamename = Global._G.listLobby.lobbies[j].id.ToString();
                    }
                }
                listStat[i].GetComponent<melderia_stat>().gameIcon.sprite = ImageSheet.instance.gameDics["icon_lobby_" + gamename];
                listStat[i].GetComponent<melderia_stat>().gameName.text = data[i].zoneDesc;
                listStat[i].GetComponent<melderia_stat>().level = data[i].level;
                listStat[i].GetComponent<melderia_stat>().levelCount.text = data[i].level.ToString();
                listStat[i].GetComponent<melderia_stat>().winCount.text = data[i].win.ToString();
                listStat[i].GetComponent<melderia_stat>().loseCount.text = data[i].loss.ToString();
                // Up to three badges are read from indices 0 to 2, one for each entry there is.
                if (data[i].archs != null && data[i].archs.Count > 1) {
                    List<Arch> lArc = data[i].archs;
                    int level = 1;
                    // j is bounded by 3 and by lArc.Count, so levels[j] stays within its three
                    // rows and a short list fills fewer badges. level is reset to 1 for each
                    // badge, so a value below every threshold still gets level 1.
                    for (int j = 0; j < 3 && j < lArc.Count; j++) {
                        level = 1;
                        for (int k = 0; k < levels[j].Length; k++) {
                            if (lArc[j].actual >= levels[j][k]) {
                                level = k + 1;
                            }

                        }
                        if (j == 0) {
                            // The sprite key is the badge number, an underscore and the level; for
                            // example the second badge at level 4 uses "2_4".
                            listStat[i].GetComponent<melderia_stat>().statIcon1.sprite = ImageSheet.instance.otherDics[(j + 1) + "_" + level];
                        } else if (j == 1) {
                            listStat[i].GetComponent<melderia_stat>().statIcon2.sprite = ImageSheet.instance.otherDics[(j + 1) + "_" + level];
                        } else if (j == 2) {
                            listStat[i].GetComponent<melderia_stat>().statIcon3.sprite = ImageSheet.instance.otherDics[(j + 1) + "_" + level];
                        }
                    }
                }
                // Passing false keeps the prefab's local layout rather than its world position
                // under the scroll content.
                listStat[i].transform.SetParent(contentStat.transform, false);
            }
        }
    }
    /// <summary>
    /// On failure selectedAva keeps the rejected name, but the global avatar and the frame stay as
    /// they were.
    /// </summary>
    void onUpdateAvatarDone(int resultCode) {
        if (resultCode == (int)ResultCode.SUCCESS) {
            //luu lai global
            Global._G.user.avatar = selectedAva;

            //select avatar dang avaChose
            selectAva();
        }
    }

    void OnGotoScene(string _sceneName) {
        SceneManager.LoadScene(_sceneName);
        removeListener();
    }

    /// <summary>
    /// Sets isHidden on the hud animator and waits half a second in OnGoBack before leaving, so the
    /// hide animation can play.
    /// </summary>
    void OnBack() {
        hudGroup.GetComponent<Animator>().SetBool("isHidden", true);
        StartCoroutine(OnGoBack());
    }

    System.Collections.IEnumerator OnGoBack() {
        yield return new WaitForSeconds(0.5f);
        SceneManager.LoadScene("list_game");
        // The callbacks are cleared so that the shared client stops queueing work for this screen
        // once it is unloaded.
        removeListener();
    }

    //////// tab info ///////
    //chuyen tab
    void TabHandle(string _tabname) {
        Sprite active = ImageSheet.instance.buttonDics["bg_on"];
        Sprite inactive = ImageSheet.instance.buttonDics["bg_off"];
        //kiem tra co phai la info hay avatar
        if (_tabname == "info") {
            tabInfo.SetActive(true);
            tabAva.SetActive(false);
            InfoPress.sprite = active;
            AvaPress.sprite = inactive;
            userRequest item = new userRequest();
            item.userId = Global._G.user.id;
            TemplateWarpRequestBuilder.getUserInfo(item);
        } else {
            tabInfo.SetActive(false);
            tabAva.SetActive(true);
            InfoPress.sprite = inactive;
            AvaPress.sprite = active;

        }
    }

    void initAvatar() {
        avaChose = new Button[avaImage.Length];
        rectChose = Instantiate(Rect);
        // index and avaName are copied per iteration because a for-loop variable is shared by
        // every lambda; capturing i directly would give each button avaImage.Length.
        for (int i = 0; i < avaImage.Length; i++) {
            avaChose[i] = Instantiate(avaCell);
            avaChose[i].GetComponent<melderia_avatar>().ChangeImage(avaImage[i]);
            int index = i;
            string avaName = avaImage[i];
            avaChose[i].onClick.AddListener(() => avaClick(index, avaName));
            avaChose[i].transform.SetParent(avaContent.transform, false);
        }
        //kiem tra select avatar
        selectAva();
    }

    //tao ava cho display name
    void avaClick(int index, string avaName) {
        selectedAva = avaName;
        avaRequest ava = new avaRequest();
        ava.avatar = avaName;
        TemplateWarpRequestBuilder.updateAvatar(ava);
    }
    /// <summary>
    /// If no name matches the current avatar the frame is left where it was. After reparenting, the
    /// frame is moved to the button's world position so it sits over that button.
    /// </summary>
    void selectAva() {
        if (avaChose != null) {
            for (int i = 0; i < avaImage.Length; i++) {
                if (avaImage[i] == Global._G.user.avatar) {
                    rectChose.transform.SetParent(avaChose[i].transform);
                    rectChose.transform.position = avaChose[i].transform.position;
                }
            }
        }
    }
    ///////// tab common ///////
    //update
    void OnUpdate()
    {
		// The form is filled again on each open so it shows the current Global._G.user, not the
		// values from when the form first woke.
		updateGroup.Show("Cập nhật thông tin", string.Empty, string.Empty, null,string.Empty,null);
		updateIns.displayInfo();
    }

	void OnChangePass()
	{
		changepassGroup.Show("Thay đổi mật khẩu", string.Empty, string.Empty, null,string.Empty,null);
		changepassIns.OnClear();
    }
}
