/*
 * Runs a tai/xiu betting panel driven by server replies and notifications. The network callbacks
 * registered by addListener only enqueue work on the static ExecuteOnMainThread queue, which
 * Update drains each frame before ticking the local countdown once per second. subscribe must be
 * called first: its reply loads the room state and up to 20 recent results. Later notifications
 * cycle through START_MATCH (clear pots, shake the bowl), UPDATE_INFO (pot totals) and END_MATCH
 * (add the result, show the dice, apply the balance). Bets use the chip value picked by
 * onChipClick, and chipType filters which notifications and history entries apply.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using MsgPack.Serialization;

public class melderia_taixiu : MonoBehaviour
{
		public GameObject thanhvi;
		public GameObject taiGroup;
		public GameObject xiuGroup;
		public GameObject bowlGroup;
		public GameObject timeCircle;
		public GameObject timer;
		public GameObject bowl;
		public Image vi;
		public GameObject taiImage;
		public GameObject xiuImage;
		public GameObject taiAnim;
		public GameObject xiuAnim;
		public GameObject moneyIcon;
		public Text timeText;
		public Text timeTextSide;
		public PopUpBehaviourScript popupTab;
		public GameObject listView;
		public GameObject detailView;
		public GridLayoutGroup contentListView;
		/// <summary>
		/// The values line up by index with the listChip buttons; currentBet starts at the first
		/// one.
		/// </summary>
		private int[] listChipValue;
		public  Button[] listChip = new Button[4];
		public Image[] listXucXac = new Image[3];
		/// <summary>
		/// Time at which the last countdown second was counted; 0 means counting has not started.
		/// </summary>
		private float tPrevious;
		/// <summary>
		/// Server room state; transition treats 2 as the result phase, and a matching notification
		/// that reaches 1 triggers the stop-betting toast.
		/// </summary>
		private int state;
		private int timeCountDown;
		private int allBetXiu;
		private int allBetTai;
		private int myBetXiu;
		private int myBetTai;
		private int userTai;
		private int userXiu;
		private int minBetKoin;
		private int maxBetKoin;
		private int minBetGold;
		private int maxBetGold;
		private List<Vi> history;
		private Vi result;
		private Image[] listVi;
		private bool isShake;
		/// <summary>
		/// Compared with room.chipType to filter notifications; UPDATE_INFO writes the koin fields
		/// for 0 and the gold fields for 1.
		/// </summary>
		private int chipType = 1;
		private int currentBet;
		/// <summary>
		/// Set by showRule so the next history reply fills the list without switching to tab 3.
		/// </summary>
		private bool isRule;
		private List<GameObject> objectList = new List<GameObject>();
		private void Awake()
		{
			listChipValue = new[] {500, 5000, 50000, 500000};
			currentBet = listChipValue[0];
			for (var i = 0; i < listChip.Length; i++)
			{
				// A per-iteration copy, so each listener captures its own chip index rather than
				// the final loop value.
				var index = i;
				listChip[i].onClick.AddListener(() => { onChipClick(index); });
			}
		}

		private void Update()
		{
			while (ExecuteOnMainThread.Count > 0)
			{
				ExecuteOnMainThread.Dequeue().Invoke();
			}

			if (tPrevious == 0)
			{
				tPrevious = Time.time;
			}

			var t = Time.time;

			// Advancing tPrevious by one whole second keeps the fractional remainder: with
			// tPrevious 10.0 and t 11.2 the count drops by one and the next tick is due at 12.0.
			// After a long stall it catches up one second per frame.
			if (t - tPrevious >= 1f)
			{
				timeCountDown--;
				tPrevious++;
			}

			if (timeCountDown < 0)
			{
				timeCountDown = 0;
			}

			timeText.text = timeCountDown.ToString();
			timeTextSide.text = timeCountDown.ToString();
		}

		/// <summary>
		/// Static, so it is shared by every instance; the queued handlers run inside Update rather
		/// than in the network callback.
		/// </summary>
		public static readonly Queue<Action> ExecuteOnMainThread = new Queue<Action>();

		public void addListener()
		{
			// Plain assignment replaces any earlier handler, so only the most recently subscribed
			// panel receives replies.
			TemplateWarpClient._wc.onTaiXiuRequestDone = (status, data, payload) =>
                ExecuteOnMainThread.Enqueue(() => { onTaiXiuRequestDone(status, data, payload); });
			TemplateWarpClient._wc.onTaiXiuNotifyDone = data => ExecuteOnMainThread.Enqueue(() => { onTaiXiuNotifyDone(data); });
		}

		private void removeListener()
		{
			TemplateWarpClient._wc.onTaiXiuRequestDone = null;
			TemplateWarpClient._wc.onTaiXiuNotifyDone = null;
		}

		private void onTaiXiuRequestDone(int resultCode, TaiXiuData data, byte[] payload)
		{
			// SUBSCRIBE's reply carries the room state and recent results.
			if (data.type == (int)TaiXiuRequestType.SUBSCRIBE)
			{
				if (resultCode == (int)ResultCode.SUCCESS)
				{
					var room = data.room;
					// Drops the oldest entries until 20 remain; the last entry becomes the current
					// result, so the history must not be empty.
					while (data.history.Count > 20)
					{
						data.history.RemoveAt(0);
					}

					history = data.history;
					// maxCount is shown as the tai player count and minCount as the xiu count.
					userTai = room.maxCount;
					userXiu = room.minCount;
					timeCountDown = room.timeCountDown;
					Debug.Log(room.timeCountDown);
					timeText.text = timeCountDown.ToString();
					timeTextSide.text = timeCountDown.ToString();
					state = room.state;
					result = data.history[data.history.Count - 1];
					setHistory();
					changeText();
					transition();
					// In this state tabs 0 to 2 are hidden and tabs 3 and 4 are shown.
					popupTab.tabs[0].gameObject.SetActive(false);
					popupTab.tabs[1].gameObject.SetActive(false);
					popupTab.tabs[2].gameObject.SetActive(false);
					popupTab.tabs[3].gameObject.SetActive(true);
					popupTab.tabs[4].gameObject.SetActive(true);
					popupTab.SetCellSize(2);
				}
				else
				{
					// A failed subscribe hides the screen and removes the listeners.
					gameObject.SetActive(false);
					removeListener();
				}
			}
			else if (data.type == (int)TaiXiuRequestType.ADD_BET)
			{
				// ADD_BET's reply is the bet reply; the pot totals are still applied after a rejection
				// toast so the display follows the server's numbers.
				if (data.ResultCode == 23)
				{
					// Code 23 gets its own toast; any other non-success code gets the invalid-bet
					// toast.
					UIHelper.Toast("Ván mới chưa bắt đầu. Vui lòng đợi giây lát!").gameObject.transform.SetParent(transform);
				}
				else
				{
					if (data.ResultCode != (int)ResultCode.SUCCESS)
					{
						UIHelper.Toast("Tiền cược không hợp lệ").gameObject.transform.SetParent(transform);
					}
				}

				// Pot 1 is tai and pot 0 is xiu; total is this player's stake and totalPot is the
				// whole side.
				if (data.pot == 1)
				{
					myBetTai = data.total;
					allBetTai = data.totalPot;
				}
				else if (data.pot == 0)
				{
					myBetXiu = data.total;
					allBetXiu = data.totalPot;
				}

				changeText();
			}
			else if (data.type == (int)TaiXiuRequestType.CLEAR_BET)
			{
				if (resultCode == (int)ResultCode.SUCCESS)
				{
					myBetTai = 0;
					myBetXiu = 0;
					changeText();
				}
			}
			else if (data.type == (int)TaiXiuRequestType.GET_USER_HISTORY)
			{
				// GET_USER_HISTORY's reply is the bet history; only entries in the current chip type are listed.
				RootTXHistory newData = ZenMessagePack.DeserializeObject<RootTXHistory>(payload, (int)WarpContentTypeCode.MESSAGE_PACK);

				List<TXHistory> dataList = new List<TXHistory>();
				foreach (var item in newData.history)
				{
					if (item.chipType == chipType)
					{
						dataList.Add(item);
					}
				}

				// An empty filtered list shows a no-history toast and leaves isRule unchanged.
				if (dataList.Count >= 1)
				{
					fillData(dataList);
					if (!isRule)
					{
						popupTab.Show(3);
					}

					isRule = false;
				}
				else
				{
					UIHelper.Toast("Chưa có lịch sử").gameObject.transform.SetParent(transform);
				}
			}
		}

		private void onTaiXiuNotifyDone(TaiXiuData data)
		{
			var type = data.type;
			var room = data.room;
			// Only a matching chipType updates state and countdown, while the type checks below
			// still run; PAYBACK and UNSUBSCRIBE do not check the chip type.
			if (chipType == room.chipType)
			{
				// The countdown resets only on a state change, so repeated notifications in the
				// same state do not restart the timer.
				if (state != room.state)
				{
					timeCountDown = room.timeCountDown;
				}

				// Once state is 1, the next matching notification sets it to 0 instead of copying
				// room.state. Going from 0 to a room state of 1 leaves state at 1 for the
				// UPDATE_INFO toast below.
				if (state == 1)
				{
					state = 0;
				}
				else
				{
					state = room.state;
				}
			}

			if (type == (int)TaiXiuNotifyType.UPDATE_INFO)
			{
				// Updates are ignored while the bowl shakes so the cleared totals from START_MATCH are
				// not overwritten mid-shake.
				if (chipType == room.chipType && !isShake)
				{
					if (chipType == 0)
					{
						minBetKoin = room.minBet;
						maxBetKoin = room.maxBet;
						// UPDATE_INFO packs the pot totals into minBet and maxBet: min is shown as the
						// xiu total and max as the tai total.
						allBetXiu = minBetKoin;
						allBetTai = maxBetKoin;
					}
					else if (chipType == 1)
					{
						minBetGold = room.minBet;
						maxBetGold = room.maxBet;
						allBetXiu = minBetGold;
						allBetTai = maxBetGold;
					}

					userTai = room.maxCount;
					userXiu = room.minCount;
					changeText();
					if (state == 1)
					{
						Debug.Log("CHANGE STATE");
						UIHelper.Toast("Ngừng nhận cược và cân cửa").gameObject.transform.SetParent(transform);
					}
				}
			}
			else if (type == (int)TaiXiuNotifyType.START_MATCH)
			{
				if (room.chipType == chipType)
				{
					allBetTai = 0;
					allBetXiu = 0;
					changeText();
					UIHelper.Toast("Bắt đầu xóc").gameObject.transform.SetParent(transform);
					startMatch();
				}
			}
			else if (type == (int)TaiXiuNotifyType.END_MATCH)
			{
				if (room.chipType == chipType)
				{
					myBetTai = 0;
					myBetXiu = 0;
					userTai = 0;
					userXiu = 0;
					// Trims to 19 so the history holds 20 entries after the new result is added.
					while (history.Count > 19)
					{
						history.RemoveAt(0);
					}

					result = data.vi;
					history.Add(result);
					setHistory();
					UIHelper.Toast("Kết thúc ván").gameObject.transform.SetParent(transform);
					endMatch();
					// The local gold balance is overwritten with the server's chip value before
					// the change toast.
					Global._G.user.gold = data.chip;
					if (data.chipChange != 0)
					{
						setupChipChangeUI(data.chipChange);
					}
				}
			}
			else if (type == (int)TaiXiuNotifyType.UNSUBSCRIBE)
			{
				close();
			}
			else if (data.type == (int)TaiXiuNotifyType.PAYBACK)
			{
				// PAYBACK refunds part of a bet; the refund is subtracted from the local stake on
				// that side.
				var pot = String.Empty;
				if (data.pot == 0)
				{
					myBetXiu -= data.payback;
					pot = " cửa xỉu";
				}
				else
				{
					myBetTai -= data.payback;
					pot = " cửa tài";
				}

				changeText();
				UIHelper.Toast("Bạn đã được hoàn trả " + Ultility.CoinToStringNoMark(data.payback) + pot).gameObject.transform.SetParent(transform);
				Debug.Log("Bạn đã được hoàn trả " + Ultility.CoinToStringNoMark(data.payback) + pot);
			}
		}

		public void subscribe()
		{
			addListener();
			// Listeners are registered before the request so the reply has a handler.
			TemplateWarpRequestBuilder.taiXiuRequest(new taixiuRequest() {type = (int)TaiXiuRequestType.SUBSCRIBE, chipType = chipType});
		}

		public void addBet(int pot)
		{
			TemplateWarpRequestBuilder.taiXiuRequest(new taixiuRequest() {type = (int)TaiXiuRequestType.ADD_BET, bet = currentBet, pot = pot});
		}

		public void clearBet()
		{
			TemplateWarpRequestBuilder.taiXiuRequest(new taixiuRequest() {type = (int)TaiXiuRequestType.CLEAR_BET});
		}

		public void getUserHistory()
		{
			TemplateWarpRequestBuilder.taiXiuRequest(new taixiuRequest() {type = (int)TaiXiuRequestType.GET_USER_HISTORY, chipType = chipType});
		}

		public void close()
		{
			gameObject.SetActive(false);
			taiAnim.gameObject.SetActive(false);
			xiuAnim.gameObject.SetActive(false);
			taiImage.gameObject.SetActive(true);
			xiuImage.gameObject.SetActive(true);
			removeListener();
		}

		public void showRule()
		{
			popupTab.Show(4);
			getUserHistory();
			// Replies are handled only when Update drains the queue, so setting isRule after the
			// request still takes effect before the reply is processed.
			isRule = true;
		}

		private void setHistory()
		{
			// Old markers are destroyed only when a previous listVi exists.
			if (listVi != null && listVi.Length > 0)
			{
				foreach (Transform transform in thanhvi.transform)
				{
					Destroy(transform.gameObject);
				}

				listVi = null;
			}

			var totalVi = history.Count;
			listVi = new Image[totalVi];
			var k = 0;
			foreach (var item in history)
			{
				listVi[k] = Instantiate(vi);
				var spriteName = string.Empty;
				// A point above 10 is tai, otherwise xiu: 11 shows vi_tai and 10 shows vi_xiu.
				if (item.point > 10)
				{
					spriteName = "vi_tai";
				}
				else
				{
					spriteName = "vi_xiu";
				}

				listVi[k].sprite = ImageSheet.instance.miniDics[spriteName];
				listVi[k].transform.SetParent(thanhvi.transform, false);
				// Only the newest marker shakes, looping forever.
				if (k == totalVi - 1)
				{
					listVi[k].transform.DOShakePosition(2.0f, new Vector3(0f, 30f, 0f), 30, 0f).SetAs(new TweenParams().SetLoops(-1).SetEase(Ease.Linear));
				}

				k++;
			}
		}

		private void changeText()
		{
			// This relies on child Text order in each group: 0 is the pot total, 1 the player's
			// stake and 2 the player count.
			var listTaiText = taiGroup.GetComponentsInChildren<Text>();
			var listXiuText = xiuGroup.GetComponentsInChildren<Text>();
			listTaiText[0].text = Ultility.CoinToStringNoMark(allBetTai);
			listTaiText[1].text = Ultility.CoinToStringNoMark(myBetTai);
			listTaiText[2].text = Ultility.CoinToStringNoMark(userTai);
			listXiuText[0].text = Ultility.CoinToStringNoMark(allBetXiu);
			listXiuText[1].text = Ultility.CoinToStringNoMark(myBetXiu);
			listXiuText[2].text = Ultility.CoinToStringNoMark(userXiu);
			timeText.text = timeCountDown.ToString();
			timeTextSide.text = timeCountDown.ToString();
		}

		private void startMatch()
		{
			// The guard stops a repeated START_MATCH from restarting the shake, but the bowl and
			// side images below are reset regardless.
			if (!isShake)
			{
				moneyIcon.SetActive(false);
				timeCircle.SetActive(false);
				timer.SetActive(false);
				timeText.gameObject.SetActive(false);
				isShake = true;
				startShake();
			}

			timeCircle.gameObject.SetActive(false);
			bowl.SetActive(true);
			xiuAnim.SetActive(false);
			taiAnim.SetActive(false);
			xiuImage.SetActive(true);
			taiImage.SetActive(true);
		}

		private void startShake()
		{
			// Kills any running bowl tween first; the 5-second shake's OnComplete clears isShake,
			// which lets UPDATE_INFO apply again.
			bowlGroup.transform.DOKill();
			bowlGroup.transform.DOShakePosition(5f, 30, 15, 0f, true).SetEase(Ease.Linear).OnComplete(() =>
			{
				isShake = false;
				moneyIcon.SetActive(true);
				timer.SetActive(true);
				timeText.gameObject.SetActive(true);
				UIHelper.Toast("Nhà cái nhận cược!").gameObject.transform.SetParent(transform);
			});
		}

		private void endMatch()
		{
			timeCircle.gameObject.SetActive(true);
			bowl.gameObject.SetActive(false);
			timer.SetActive(false);
			taiImage.SetActive(false);
			xiuImage.SetActive(false);
			for (var i = 0; i < listXucXac.Length; i++)
			{
				// Sprite keys come from the result faces, so faces needs at least as many entries
				// as listXucXac.
				listXucXac[i].sprite = ImageSheet.instance.miniDics["xucxac_" + result.faces[i]];
			}

			// The winning side plays its animation and the losing side shows its static image.
			if (result.point > 10)
			{
				taiAnim.SetActive(true);
				xiuImage.SetActive(true);
			}
			else
			{
				xiuAnim.SetActive(true);
				taiImage.SetActive(true);
			}
		}

		private void transition()
		{
			// State 2 shows the result layout; every other state shows the bowl and timer.
			switch (state)
			{
				case 2: // result
					endMatch();
					break;
				default:
					timeCircle.gameObject.SetActive(false);
					timeText.gameObject.SetActive(true);
					timer.gameObject.SetActive(true);
					bowl.SetActive(true);
					break;
			}
		}

		private void onChipClick(int index)
		{
			for (var i = 0; i < listChip.Length; i++)
			{
				if (index == i)
				{
					listChip[i].image.sprite = ImageSheet.instance.miniDics["chip102_2"];
				}
				else
				{
					listChip[i].image.sprite = ImageSheet.instance.miniDics["chip102_1"];
				}
			}

			// The pressed chip gets the selected sprite, the others the normal one, and later
			// addBet calls use its value.
			currentBet = listChipValue[index];
		}

		public void clearHistory()
		{
			foreach (var item in objectList)
			{
				Destroy(item);
			}

			objectList.Clear();
		}

		public void fillData(List<TXHistory> dataList)
		{
			// The template stays hidden, and only its clones are shown as rows.
			detailView.SetActive(false);
			clearHistory();
			foreach (var item in dataList)
			{
				var obj = Instantiate(detailView);
				obj.SetActive(true);
				var cols = obj.GetComponentsInChildren<Text>();
				cols[0].text = item.id.ToString();
				cols[1].text = DateTimeConverter.ToNow(item.time);
				cols[2].text = Ultility.CoinToStringNoMark(item.betMax);
				cols[3].text = Ultility.CoinToStringNoMark(item.betMin);
				cols[4].text = item.result;
				cols[5].text = Ultility.CoinToString(item.win);
				obj.transform.SetParent(contentListView.transform, false);
				// The count is taken before the row is added, so rows 0, 2, 4 and so on get a
				// transparent background.
				if ((objectList.Count) % 2 == 0)
				{
					var image = obj.GetComponent<Image>();
					if (image != null)
					{
						image.color = new Color32(0, 0, 0, 0);
					}
				}

				objectList.Add(obj);
			}

			var rect = contentListView.GetComponent<RectTransform>().sizeDelta;
			// Height is one cell more than the row count: 5 rows with 40-unit cells give 240.
			rect.y = (dataList.Count + 1) * contentListView.GetComponent<GridLayoutGroup>().cellSize.y;
			contentListView.GetComponent<RectTransform>().sizeDelta = rect;
		}

		public void setupChipChangeUI(int chipChange)
		{
			// The red toast is raised 40 units, then rises 50 more over one second after a
			// 2-second delay.
			var toast = UIHelper.Toast(Ultility.CoinToString(chipChange) + Global._G.goldName, -130);
			toast.gameObject.transform.SetParent(transform);
			toast.SetType(ToastType.RED);
			toast.transform.position += Vector3.up * 40f;
			toast.transform.DOMoveY(toast.transform.position.y + 50f, 1f).SetDelay(2f);
			// Each open screen's balance display is refreshed only if its instance exists; the
			// game controllers show gold when the current room's chipType is 1 and koin otherwise.
			if (list_game.instance != null)
			{
				list_game.instance.gold.text = Ultility.FormatNumber(Global._G.user.gold);
				list_game.instance.koin.text = Ultility.FormatNumber(Global._G.user.koin);
			}

            if (GameUIController.Instance != null)
                GameUIController.Instance.currentUser.SetCoin(Global._G.currentRoom.room.chipType == 1 ? Global._G.user.gold : Global._G.user.koin);

            if (XocdiaUIController.Instance != null)
                XocdiaUIController.Instance.currentUser.SetCoin(Global._G.currentRoom.room.chipType == 1 ? Global._G.user.gold : Global._G.user.koin);

            if (SlotUIController.Instance != null)
            {
                SlotUIController.Instance.userCoinText.text = Ultility.FormatNumber(Global._G.user.gold);
            }
		}
}
