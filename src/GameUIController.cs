/*
 * Drives the table screen for several card game variants. A singleton MonoBehaviour exposes static
 * wrappers that other code uses to push room data, user lists, chat, user info and chi results
 * into the UI; most of these log instead of acting when the instance is gone. Awake has to run
 * first: it registers the instance, indexes the in-game buttons by name, and instantiates the game
 * manager prefab chosen from the lobby name. Button handlers show a loading overlay and send a
 * request through BuildWarpHelper, passing a callback that logs the timeout and hides the overlay.
 * UpdateUIPlayers maps each user's seat order to a local seat relative to the current user and
 * keeps playersOnBoard in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GameUIController : MonoBehaviour
{
	/// <summary>
	/// Set in Awake. The effect, card and SetAllButtons helpers use it without a null check, so
	/// they need a live controller.
	/// </summary>
	public static GameUIController Instance;
	/// <summary>
	/// Lobby name to display title, read by UpdateRoom with the indexer, so a lobby missing from
	/// this table throws KeyNotFoundException there. The DL and SOLO variants reuse their base
	/// titles.
	/// </summary>
	public static Dictionary<string, string> gameNames = new Dictionary<string, string> {
		{ "TLMN", "Tiến lên" },
		{ "TLMNDL", "Tiến lên" },
		{ "SAM", "Sâm" },
		{ "MAUBINH", "Mậu binh" },
		{ "PHOM", "Phỏm" },
		{ "TLMN_SOLO", "Tiến lên Solo" },
		{ "TLMNDL_SOLO", "Tiến lên Solo" },
		{ "SAM_SOLO", "Sâm Solo" },
		{ "MAUBINH_SOLO", "Mậu binh Solo" },
		{ "PHOM_SOLO", "Phỏm Solo" },
		{ "BACAY", "Ba cây chương" },
		{ "BACAY_GA", "Ba cây gà" },
		{ "LIENG", "Liêng" }
	};

	/// <summary>
	/// Seat count used to wrap relative seat offsets in UpdateUIPlayers.
	/// </summary>
	public int maxPlayerInGame = 4;

	public Button backButton, settingsButton, buyButton;
	public List<GameObject> gmPrefabs;

	public Text roomNameTxt;

	/// <summary>
	/// Awake indexes these by GameObject name into buttons. Dictionary.Add throws on a repeated
	/// name, so the names must be unique.
	/// </summary>
	public Button[] buttonsInGame;

	/// <summary>
	/// Seat slots for the other users. UpdateUIPlayers writes to players[seatIndex - 1], and
	/// ClearBoard uses seat indexes 0 to 2.
	/// </summary>
	public Gamer_Script[] players;
	public Gamer_Script currentUser;
	public _ChatView_Helper chatViewHelper;
	public GameObject specialEfxPrefab, chipEfxPrefab;
	public Image chipTypeImg;
	public Transform[] MAUBINHCardsTransform;
	public Transform cardOnHandTransform;
	public Image fadeCover;
	public Text[] chiInfoTxts;
	public Image[] chiInfoBackgrounds;
	public Color winColor, loseColor;

	/// <summary>
	/// Keyed by user id and holding the current user as well. Coin effects and avatar clicks look
	/// up avatars through it.
	/// </summary>
	Dictionary<int, Gamer_Script> playersOnBoard;

	public Dictionary<string, GameObject> buttons = new Dictionary<string, GameObject> ();

	private RoomInfo roomData;

	[HideInInspector]
	public CardGameManager gameManager;

	public GameObject popupUserPrefab;
    public GameObject popupTopup;

	popup_userInfo popupUserInfo;

	public static void CreateEfx(Sprite sprite) {
		GameObject efx = Instantiate<GameObject>(Instance.specialEfxPrefab, Vector3.zero, Quaternion.identity);
		efx.transform.SetParent(Instance.transform, false);
		// Sizes the effect in pixels from the sprite's world bounds. The third argument is a
		// random integer from -7 to 6 along the forward axis, because the int overload of
		// Random.Range excludes its maximum.
		efx.GetComponent<RectTransform>().sizeDelta = sprite.bounds.size * UIHelper.pixelsPerUnit;
		efx.GetComponent<SpecialEffect>().SetData(sprite, string.Empty, Vector3.forward * UnityEngine.Random.Range(-7, 7));
	}

	public static GameObject CreateCard(GameObject prefab, CardData cardData, Vector3 position) {
		GameObject cardObject = Instantiate<GameObject>(prefab, position, Quaternion.identity);
		cardObject.transform.SetParent(Instance.transform, false);
		// SetParent with worldPositionStays false turns the spawn position into a local one, so
		// the world position is assigned again here.
		cardObject.transform.position = position;

		Card card = cardObject.GetComponent<Card>();
		card.SetData(cardData);

		return cardObject;
	}

	/// <summary>
	/// Spawns coins that start either at one shared random point or at the sender's avatar. They
	/// fly to the chip icon when userId is 0, or otherwise to the receiver's avatar. A coinCount of
	/// 0 picks 35 to 59 coins. A non-zero fromUserId must be on the board or the lookup throws. A
	/// receiver that is not on the board gets coins that are created but never run.
	/// </summary>
	public static void CreateCoinRainEfx(int userId = 0, int fromUserId = 0, float offsetRange = 0, int coinCount = 0) {
		Vector3 from = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-0.5f, 1f), 0f);
		int count = coinCount == 0 ? UnityEngine.Random.Range(35, 60) : coinCount;
		for (int i = 0; i < count; i++)
		{
			GameObject efx = Instantiate<GameObject>(Instance.chipEfxPrefab);
			efx.transform.SetParent(Instance.transform, false);
			efx.transform.position = fromUserId == 0 ? from : Instance.playersOnBoard[fromUserId].playerUI.avatarImg.transform.position;
			if (userId == 0)
				efx.GetComponent<ChipEffect>().Run(Instance.chipTypeImg.transform.position, offsetRange);
			else
			{
				if (Instance.playersOnBoard.ContainsKey(userId))
					efx.GetComponent<ChipEffect>().Run(Instance.playersOnBoard[userId].playerUI.avatarImg.transform.position, offsetRange);
			}
		}
	}


	#region SetUIMethod

	/// <summary>
	/// With active true, every button is shown except the excludes. With false, only the excludes
	/// are shown. For example, SetAllButtons(false, "X") leaves just the button named X visible.
	/// </summary>
	public static void SetAllButtons(bool active, params string[] excludes)
	{
		foreach (string key in Instance.buttons.Keys)
		{
			if (active)
				Instance.buttons[key].SetActive(excludes.Any(x => x == key) ? false : true);
			else
				Instance.buttons[key].SetActive(excludes.Any(x => x == key) ? true : false);
		}
	}

	public static void SetButtonActive(string btnName, bool active)
	{
		if (Instance != null)
		{
			if (Instance.buttons.ContainsKey(btnName))
				Instance.buttons[btnName].SetActive(active);
			else
				UIHelper.Log("SetButtonActive: " + btnName + " is not existed", true);
		}
		else
			UIHelper.Log("SetButtonActive: Game UI Controller has been destroyed", true);
	}

	/// <summary>
	/// Pairs the two arrays by index, so active must be at least as long as btnNames.
	/// </summary>
	public static void SetButtonsActive(string[] btnNames, bool[] active)
	{
		for (int i = 0; i < btnNames.Length; i++)
		{
			SetButtonActive(btnNames[i], active[i]);
		}
	}

	public static void SetUsers(List<UserData> users) {
		if (Instance == null)
		{
			UIHelper.Log("SetUIPlayers: Game UI Controller has been destroyed", true);
			return;
		}

		Instance.UpdateUIPlayers(users);
	}

	public static void SetRoomData(RoomInfo roomData) {
		if (Instance != null)
		{
			Instance.UpdateRoom(roomData);
		}
		else
			UIHelper.Log("SetRoomData: Game UI Controller has been destroyed", true);
	}

	public static RoomInfo GetRoomData() {
		if (Instance == null)
		{
			UIHelper.Log("GetRoomData: Game UI Controller has been destroyed", true);
			return null;
		}

		return Instance.roomData;
	}

	public static Dictionary<int, Gamer_Script> GetPlayersOnBoard()
	{
		if (Instance == null)
		{
			UIHelper.Log("GetPlayersOnBoard: Game UI Controller has been destroyed", true);
			return null;
		}

		return Instance.playersOnBoard;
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

	public static void SetUserInfo(RootUserInfo data)
	{
		if (Instance != null)
		{
			Instance.popupUserInfo.displayInfo(data);
		}
		else
			UIHelper.Log("SetUserInfo: Game UI Controller has been destroyed", true);
	}

	/// <summary>
	/// Expects one string per chi. A non-empty entry shows its background and text. The middle
	/// text's gradient turns loseColor when the first or third entry is empty, and winColor
	/// otherwise. Fewer than three strings hides the cover and clears every slot. The loop reads
	/// chis[i] up to chiInfoTxts.Length, so chis must be at least that long.
	/// </summary>
	public static void SetChiInfo(params string[] chis) {
		if (Instance != null)
		{
			if (chis.Length >= 3)	// We will need 3 chi to show correctly
			{
				Instance.fadeCover.gameObject.SetActive(true);

				for (int i = 0; i < Instance.chiInfoTxts.Length; i++)
				{
					Instance.chiInfoBackgrounds[i].gameObject.SetActive(!string.IsNullOrEmpty(chis[i]));
					Instance.chiInfoTxts[i].text = chis[i];
				}

				Gradient chiMauGradient = Instance.chiInfoTxts[1].GetComponent<Gradient>();
				// Set mau dac biet
				if (string.IsNullOrEmpty(chis[0]) || string.IsNullOrEmpty(chis[2]))
					chiMauGradient.bottomVertex = Instance.loseColor;
				else
					chiMauGradient.bottomVertex = Instance.winColor;
			}
			else
			{
				Instance.fadeCover.gameObject.SetActive(false);

				for (int i = 0; i < Instance.chiInfoTxts.Length; i++)
				{
					Instance.chiInfoBackgrounds[i].gameObject.SetActive(false);
					Instance.chiInfoTxts[i].text = string.Empty;
				}
			}
		}
		else
			UIHelper.Log("SetChiInfo: Game UI Controller has been destroyed", true);
	}

	#endregion


	#region UI Event

	public virtual void Awake()
	{
		Instance = this;

		// Rebuilt here so the lookup holds only this scene's buttons.
		buttons = new Dictionary<string, GameObject>();
		foreach (Button btn in buttonsInGame)
		{
			buttons.Add(btn.name, btn.gameObject);
		}

		// A single-element array takes the clearing branch, which hides the chi panel at startup.
		SetChiInfo(new string[] {string.Empty});
		playersOnBoard = new Dictionary<int, Gamer_Script>();

		UIHelper.Init(gameObject);

		// Do mot lobby se chi khac nhau o phan Game va Ui nen logic chung moi chay o day, con logic rieng na thi se controll o tung gamemanager rieng
		Debug.Log("Current Lobby: " + Global._G.lobbyName);
        // Strips _SOLO and _GA, then takes the first prefab whose name contains the rest. For
        // example, BACAY_GA becomes BACAY and TLMNDL_SOLO becomes TLMNDL. Because the test is
        // Contains, list order decides the match when one game name contains another. If nothing
        // matches, Instantiate receives null.
        GameObject gmPrefab = gmPrefabs.FirstOrDefault(x => x.name.Contains(Global._G.lobbyName.Replace("_SOLO", string.Empty).Replace("_GA", string.Empty)));
        GameObject gmGetInstance = Instantiate<GameObject>(gmPrefab);
        gameManager = gmGetInstance.GetComponent<CardGameManager>();

		if (backButton != null)
			backButton.onClick.AddListener(BackBtn_Click);
		if(buyButton != null)
			buyButton.onClick.AddListener(BuyCoinClick);
		if (settingsButton != null)
			settingsButton.onClick.AddListener(SettingBtn_Click);
	}

	// Use this for initialization
	public void Start ()
	{
		// The other seats start blank until UpdateUIPlayers fills them.
		currentUser.SetData (Global._G.user);
		for (int i = 0; i < players.Length; i++)
		{
			players [i].SetData(null);
		}
        
	}

	// Update is called once per frame
	void Update ()
	{

	}

	/// <summary>
	/// An id of 0 opens nothing. Otherwise the popup opens at once with locally known data while
	/// getUserInfo asks the server, and the reply later reaches popupUserInfo through SetUserInfo.
	/// The second displayType flag is true only when the local user owns the room and clicked
	/// someone else.
	/// </summary>
	public void Avatar_Click (int id)
	{
		// MAUBINH's SORTING state with the local user playing blocks the popup while they sort; the
		// code logs this as sorting.
		if (gameManager is MAUBINH_GameManager && (gameManager as MAUBINH_GameManager).state == MAUBINH_State.SORTING && Global._G.user.isPlayer)
		{
			UIHelper.Log("Sorting....", true);
			return;
		}
		userRequest _userRequest = new userRequest();
		RootUserInfo _rootUserRequest = new RootUserInfo();
		if (id != 0)
		{
			_userRequest.userId = id;
			if (id == Global._G.user.id)
				_rootUserRequest.user = Global._G.user;
			else if (playersOnBoard.ContainsKey(id))
				_rootUserRequest.user = playersOnBoard[id].playerUI.Data;
		}
		if (_userRequest.userId > 0)
		{
			TemplateWarpRequestBuilder.getUserInfo(_userRequest);
			popupUserInfo = Instantiate<GameObject>(popupUserPrefab).GetComponent<popup_userInfo>();
			popupUserInfo.OnShow(0);
			popupUserInfo.displayInfo(_rootUserRequest);
			popupUserInfo.displayType(true, Global._G.user.owner && !(Global._G.user.id == _userRequest.userId ));
			popupUserInfo.transform.SetParent(transform,false);
		}
	}

	/// <summary>
	/// Clears the cards and resets every seat before asking to be ready, so the previous round's
	/// state is gone.
	/// </summary>
	public void ReadyBtn_Click() {
		gameManager.ClearCards();
		ResetBoard();
		UIHelper.Loading(true);
		BuildWarpHelper.ReadyRequest(true, () => {UIHelper.Log("ReadyRequest is Time out", true); UIHelper.Loading(false);});
	}

	public void UnreadyBtn_Click() {
		UIHelper.Loading(true);
		BuildWarpHelper.ReadyRequest(false, () => {UIHelper.Log("UnreadyRequest is Time out", true); UIHelper.Loading(false);});
	}

	public void StartBtn_Click() {
		UIHelper.Loading(true);
		gameManager.ClearCards();
		ResetBoard();
		BuildWarpHelper.StartRequest(() => {UIHelper.Log("Start request is time out", true); UIHelper.Loading(false);});
	}

	public void SubmitBtn_Click() {
		List<CardData> submitCards = gameManager.GetSubmitCards();
		if (submitCards.Any())
		{
			// In PHOM, a turn submits exactly one card.
			if (gameManager is PHOM_GameManager && submitCards.Count > 1)
			{
				UIHelper.Toast("Bài đánh ko hợp lệ");
				return;
			}
			UIHelper.Loading(true);
			BuildWarpHelper.TLMN_SubmitTurnRequest(submitCards, () => {gameManager._wc_OnSubmitFailed(); UIHelper.Log("TLMN_SubmitTurn request is time out", true); UIHelper.Loading(false);});
		}
		else
			UIHelper.Toast("Hãy chọn bài đánh");		
	}

	public void PassBtn_Click() {
		UIHelper.Loading(true);
		BuildWarpHelper.TLMN_PassTurnRequest(() => {UIHelper.Log("TLMN_PassTurn request is time out", true); UIHelper.Loading(false);});
	}

	public void BaoSamBtn_Click() {
		UIHelper.Loading(true);
		BuildWarpHelper.SAM_CancelOrRequestTurn(true, () => {UIHelper.Log("SAM_RequestTurn request is time out", true); UIHelper.Loading(false);});
	}

	public void HuyBaoBtn_Click() {
		UIHelper.Loading(true);
		BuildWarpHelper.SAM_CancelOrRequestTurn(false, () => {UIHelper.Log("SAM_CancelTurn request is time out", true); UIHelper.Loading(false);});
	}

	public void HuyXepBtn_Click() {
		UIHelper.Loading(true);
		BuildWarpHelper.MAUBINH_CancelSubmitSuite(() => {UIHelper.Log("MAUBINH_CancelSubmitSuite request is time out", true); UIHelper.Loading(false);});
	}

	public void XepXongBtn_Click() {
		UIHelper.Loading(true);
		// The cast assumes a MAUBINH game. Any other manager gives null here.
		List<List<CardData>> submitSuites = (gameManager as MAUBINH_GameManager).GetSuites();
		BuildWarpHelper.MAUBINH_SubmitSuite(submitSuites, () => {UIHelper.Log("MAUBINH_SubmitSuite request is time out", true); UIHelper.Loading(false);});
	}

	public void DoiChiBtn_Click() {
		if (gameManager is MAUBINH_GameManager)
		{
			(gameManager as MAUBINH_GameManager).SwapChi();
		}
	}

	public void PHOM_anBtn_Click() {
		UIHelper.Loading(true);
		// The PHOM_GetOrTakeCard codes differ only in this value: TAKE_CARD for the "an" button and
		// GET_CARD for "boc".
		BuildWarpHelper.PHOM_GetOrTakeCard((int)GameRequestTypesCode_PHOM.TAKE_CARD, () => {UIHelper.Log("PHOM_anBtn_Click request is time out", true); UIHelper.Loading(false);});
	}

	public void PHOM_bocBtn_Click() {
		UIHelper.Loading(true);
		BuildWarpHelper.PHOM_GetOrTakeCard((int)GameRequestTypesCode_PHOM.GET_CARD, () => {UIHelper.Log("PHOM_bocBtn_Click request is time out", true); UIHelper.Loading(false);});
	}

	/// <summary>
	/// Tries each suite on the table in turn. The first one that forms a tu quy or a thung pha sanh
	/// together with the selected cards is sent as an attach request, and the loop stops. The
	/// suite's owner comes from its first card's entry in cardsOnBoard, and stays 0 when that card
	/// is not on the board.
	/// </summary>
	public void PHOM_guiBtn_Click() {
		if (gameManager is PHOM_GameManager)
		{
			List<CardData> submitCards = gameManager.GetSubmitCards();
			if (submitCards.Any())
			{
				bool isSubmitReal = false;

				foreach (string key in (gameManager as PHOM_GameManager).suitesOnGame.Keys)
				{
					List<CardData> suiteToAttach = (gameManager as PHOM_GameManager).suitesOnGame[key];
					CardData keyCard = suiteToAttach.FirstOrDefault();
					int onSuiteUserId = 0;
					if (keyCard != null && gameManager.cardsOnBoard.ContainsKey(keyCard.ToString()))
						onSuiteUserId = gameManager.cardsOnBoard[keyCard.ToString()].userId;

					CardData[] sumCards = suiteToAttach.Concat(submitCards).ToArray();

					if (CardLogic.IsTuQuy(sumCards) || CardLogic.IsThungPhaSanh(sumCards))
					{
						isSubmitReal = true;
						PHOM_SuiteData suiteToSubmit = new PHOM_SuiteData()
						{
							cards = suiteToAttach,
							userId = onSuiteUserId
						};
						PHOM_TurnData suiteCarry = new PHOM_TurnData()
						{
							suite = suiteToSubmit,
							userId = Global._G.user.id,
							cards = submitCards
						};

						UIHelper.Loading(true);
						BuildWarpHelper.PHOM_AttachCardToSuite(suiteCarry, () => {UIHelper.Log("PHOM_guiBtn_Click request is time out", true); UIHelper.Loading(false);});
						break;
					}
				}
				if (!isSubmitReal)
					UIHelper.Toast("Gửi bài không hợp lệ");
			}
			else
				UIHelper.Toast("Hãy chọn bài gửi");
		}
		else
			UIHelper.Log("Bạn đang không chơi phỏm", true);
	}

	public void PHOM_haBtn_Click() {
		if (gameManager is PHOM_GameManager)
		{
			List<CardData> submitCards = gameManager.GetSubmitCards();
			if (submitCards.Any())
			{
				// SortCard(1) returns the non-phom cards. If any with a non-zero suite is held but
				// not selected, the hand is sorted again with mode 0 before the selection is
				// grouped.
				List<CardData> normalCards = (gameManager as PHOM_GameManager).SortCard(1);
				if (normalCards.Any(c => c.suite != 0f 
					&& gameManager.cardsOnHand.ContainsKey(c.ToString()) && !gameManager.cardsOnHand[c.ToString()].isSelected))
					(gameManager as PHOM_GameManager).SortCard(0);

				// Each distinct suite value among the selected cards becomes one submitted list.
				// For example, cards with suites 1, 1, 2 give two lists.
				var suites = submitCards.GroupBy(p => p.suite, p => p)
						.Select(g => new { suite = g.Key, cards = g.ToList() });
				List<List<CardData>> submitSuites = new List<List<CardData>>();
				foreach (var suite in suites)
				{
					submitSuites.Add(suite.cards);
				}
				if (submitSuites.Any())
				{
					UIHelper.Loading(true);
					BuildWarpHelper.PHOM_SubmitSuite(submitSuites, () => {UIHelper.Log("PHOM_haBtn_Click request is time out", true); UIHelper.Loading(false);});
				}
				else
				{
					List<List<CardData>> allSubmitSuites = new List<List<CardData>>();
					allSubmitSuites.Add(submitCards);
					BuildWarpHelper.PHOM_SubmitSuite(allSubmitSuites, () => {UIHelper.Log("PHOM_haBtn_Click request is time out", true); UIHelper.Loading(false);});
				}
					
			}
			else
				UIHelper.Toast("Hãy chọn phỏm để hạ");
		}
		else
			UIHelper.Log("Bạn đang không chơi phỏm", true);
	}

	public void PHOM_xepBtn_Click() {
		gameManager.ReorderCardOnHand();
	}

    public void BuyCoinClick()
    {
        GameObject popup = Instantiate<GameObject>(popupTopup);
        popup.transform.SetParent(UIHelper.GetCurrentCanvas(), false);
        popup.GetComponent<popup_topup>().OnShow();
    }

	public void SettingBtn_Click() {
		UIHelper.Toast("Chức năng này đang được hoàn thiện. Vui lòng quay lại sau...");
	}

	public void SoundBtn_Click() {
		UIHelper.Toast("Chức năng này đang được hoàn thiện. Vui lòng quay lại sau...");
	}

	public void BackBtn_Click() {
		UIHelper.Loading(true);
		BuildWarpHelper.LeaveRoom( () => {UIHelper.Log("Leave room is timeout", true); UIHelper.Loading(false);});
	}

	#endregion

	/// <summary>
	/// The current user missing from the list means they have left, so the screen leaves the room.
	/// This reads roomData.chipType, so SetRoomData must have run first. Chip type 1 shows gold,
	/// and any other value shows koin.
	/// </summary>
	public void UpdateUIPlayers(List<UserData> users) {
		UserData curentUser = users.Where (x => x.id == Global._G.user.id).FirstOrDefault ();
		if (curentUser == null) {
			UIHelper.Log("SetUIPlayers: Ban ko con trong phong!", true); 
			UIHelper.Toast("Bạn đã thoát khỏi phòng hiện tại");
			BackBtn_Click();
			return;
		}

		Global._G.user = curentUser;
		currentUser.SetData (curentUser);
		currentUser.SetCoin(roomData.chipType == 1 ? curentUser.gold : curentUser.koin);
		// The ready mark is shown to players only, and appears when the player is ready, owns the
		// room, or the round has started.
		currentUser.SetReady((curentUser.isReady || curentUser.owner || roomData.started) && curentUser.isPlayer);

		AddOrUpdatePlayerOnBoard (curentUser.id, currentUser);
		if (!roomData.started)
		{
			if (!curentUser.owner)
				UIHelper.Toast("Sẵn sàng đi bạn ơi!");
			currentUser.Reset();
		}

		try
		{
			// Assume all users are not present on board
			List<int> absentPlayers = new List<int>() {0, 1, 2};

			foreach (UserData user in users)
			{
				if (user.id == Global._G.user.id)
				{
					UIHelper.Log("UpdateUIPlayers: This is current user!", false);
					continue;
				}

				// Seat offset from the current user, wrapped into 1 to maxPlayerInGame. For
				// example, with 4 seats, a current seatOrder of 3 and another user's seatOrder of
				// 1, the offset is -2 + 4 = 2, which is players[1]. Solo lobbies always use seat
				// 2, the same slot.
				int seetIndex = user.seatOrder - curentUser.seatOrder;
				if (seetIndex <= 0)
					seetIndex += maxPlayerInGame;
				if (Global._G.lobbyName.Contains("SOLO"))
					seetIndex = 2;

				absentPlayers.Remove(seetIndex - 1);

				var uiPlayer = Instance.players [seetIndex-1];
				uiPlayer.SetData(user);
				uiPlayer.SetCoin(Instance.roomData.chipType == 1 ? user.gold : user.koin);
				uiPlayer.SetReady((user.isReady || user.owner || roomData.started) && user.isPlayer);
				if (!user.isPlayer || !roomData.started)
				{
					uiPlayer.Reset();
				}
				if (roomData.started && user.remainCardCount > 0 && user.isPlayer)
				{
					// Remaining card counts are shown only for the TLMN and SAM managers.
					if (gameManager is TLMN_GameManager || gameManager is SAM_GameManager)
						uiPlayer.SetRemainCard(user.remainCardCount);
				}

				// Only BACAY non-owners show a bet. Every other case clears it with 0.
				if (Global._G.lobbyName == "BACAY" && !user.owner && user.properties != null)
				{
					uiPlayer.SetBACAYBet(user.properties.user_bet, Global._G.currentRoom.room.chipType);
				}
				else
					uiPlayer.SetBACAYBet(0, 1);

				AddOrUpdatePlayerOnBoard(user.id, uiPlayer);
			}

			ClearBoard(absentPlayers);
		}
		catch (Exception ex)
		{
			UIHelper.Log("GameUIController throw ex: " + ex.Message, true);
			UIHelper.Toast("Có sự cố xảy ra, vui lòng thử lại");
			BackBtn_Click();
		}

	}

	void AddOrUpdatePlayerOnBoard(int id, Gamer_Script player) {
		if (playersOnBoard.ContainsKey(id))
			playersOnBoard[id] = player;
		else
			playersOnBoard.Add(id, player);
	}

	/// <summary>
	/// Takes seat indexes, not user ids. A seat whose data id is positive is removed from
	/// playersOnBoard by that id before being blanked.
	/// </summary>
	public void ClearBoard(List<int> listPlayer) {
		foreach (int seatIndex in listPlayer)
		{
			Gamer_Script uiPlayer = players[seatIndex];
			if (uiPlayer.playerUI.Data.id > 0)
				playersOnBoard.Remove(uiPlayer.playerUI.Data.id);
			uiPlayer.SetData(null);
		}
	}

	public void ResetBoard() {
		foreach (int key in playersOnBoard.Keys)
		{
			playersOnBoard[key].Reset();
		}
	}

	/// <summary>
	/// The room is stored even when null, but the title and chip icon change only for a non-null
	/// room. The chip icon is hidden when chipType is 1, the gold case.
	/// </summary>
	public virtual void UpdateRoom(RoomInfo roomData) {
		this.roomData = roomData;


		if (roomData != null)
		{
			roomNameTxt.text = string.Format("{0} - {1} {2}", gameNames[Global._G.lobbyName], Ultility.CoinToStringNoMark(roomData.bet), roomData.chipType == 1 ? Global._G.goldName : Global._G.chipName).ToUpper();
			chipTypeImg.gameObject.SetActive(roomData.chipType == 1 ? false : true);
		}
	}

}
