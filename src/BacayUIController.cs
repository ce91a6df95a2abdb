/*
 * Drives the room UI for a card game with two layouts. In the lobby named "BACAY_GA" it hides the
 * bet slider and shows the koinGA amount, and whenever that amount changes to a nonzero value it
 * flies a chip from each seated player toward it. Otherwise it shows the room bet and the slider.
 * The handlers send requests through BuildWarpHelper, each with a timeout callback that logs and
 * clears the loading indicator.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;
using MsgPack.Serialization;

public class BacayUIController : GameUIController
{
	/// <summary>
	/// Set in Awake; null before any instance has woken.
	/// </summary>
	public static BacayUIController Instance;

	public Image sliderChipTypeImg;
	public Image iconGameImage;
	public Text betValueTxt;
	public Text valueCardTxt;
	public Text gaMoneyTxt;
	public Slider sliderBet;
	/// <summary>
	/// Used to put the text and slider back when a SetBet request times out.
	/// </summary>
	public int currentBet = 0;

	public override void Awake()
	{
		base.Awake();
		Instance = this;
	}

	public override void UpdateRoom(RoomInfo roomData)
	{
		base.UpdateRoom(roomData);
		if (roomData != null)
		{
			var players = GameUIController.GetPlayersOnBoard();
			if (Global._G.lobbyName == "BACAY_GA")
			{
				iconGameImage.gameObject.SetActive(false);
				gaMoneyTxt.gameObject.transform.parent.gameObject.SetActive(true);
				sliderBet.gameObject.SetActive(false);
				string gaMoney = Ultility.CoinToStringNoMark(roomData.koinGA);
				// Comparing the formatted text means repeated updates with the same amount don't
				// replay the chip animation.
				if (gaMoneyTxt.text != gaMoney)
				{
					gaMoneyTxt.text = gaMoney;
					// A zero amount updates the text without animating.
					if (roomData.koinGA != 0)
					{
						foreach (int userId in players.Keys)
						{
							GameObject effect = Instantiate(Instance.chipEfxPrefab);
							effect.transform.SetParent(Instance.transform, false);
							if (userId == Global._G.user.id)
							{
								// The submit button is enabled only if the local user holds cards.
								if (gameManager.cardsOnHand.Any())
								{
									SetButtonActive("BACAY_submit_btn", true);
								}
								effect.transform.position = chipTypeImg.transform.position;
							}
							else
							{
								effect.transform.position = players[userId].chipTypeImage.transform.position;
								// Other players' chips start at 0.4 scale and grow to full size
								// during the 0.5s move.
								effect.transform.localScale = Vector3.one * 0.4f;
								effect.transform.DOScale(Vector3.one, 0.5f);
							}
							effect.transform.DOMove(gaMoneyTxt.gameObject.transform.parent.position, 0.5f);
							// Destroyed at 0.6s, just after both 0.5s tweens end.
							Destroy(effect, 0.6f);
						}
					}
				}
			}
			else 
			{
				// The slider's chip icon is hidden for chipType 1.
				sliderChipTypeImg.gameObject.SetActive(roomData.chipType != 1);
				betValueTxt.text = Ultility.CoinToStringNoMark(roomData.bet);
				// Bets can be changed only before the game starts, and only by a non-owner.
				sliderBet.gameObject.SetActive(!roomData.started && !Global._G.user.owner);
				iconGameImage.gameObject.SetActive(true);
				gaMoneyTxt.gameObject.transform.parent.gameObject.SetActive(false);
			}
		}
	}

	public void BACAY_submit_btn_click()
	{
		// Selecting every card means the whole hand is offered to GetSubmitCards.
		foreach (string key in gameManager.cardsOnHand.Keys)
		{
			gameManager.cardsOnHand[key].isSelected = true;
		}
		List<CardData> selected = gameManager.GetSubmitCards();
		if (selected.Any())
		{
			UIHelper.Loading(true);
			BuildWarpHelper.TLMN_SubmitTurnRequest(selected, () =>
			{
				UIHelper.Log("BACAY_submit_btn_click request is time out", true);
				UIHelper.Loading(false);
			});
		}
		else
		{
			UIHelper.Toast("Hạ bài không hợp lệ", -130, null);
		}
	}

	/// <summary>
	/// The shared id lets each slider change cancel the pending delayed request.
	/// </summary>
	public const string SetBetTweenId = "BacayUIController-setbet";
	public void BACAY_slider_value_changed()
	{
		int sliderValue = (int)sliderBet.value;
		int bet = GameUIController.GetRoomData().bet;
		// Example: slider at 3 with a room bet of 100 shows 300.
		betValueTxt.text = Ultility.CoinToStringNoMark(sliderValue * bet);
		// With a LIENG manager only the text updates and no bet is sent.
		if (gameManager as LIENG_GameManager == null)
		{
			DOTween.Kill(SetBetTweenId);
			// The request is sent only after one second with no further slider change.
			DOVirtual.DelayedCall(1.0f, () => {
				BuildWarpHelper.BACAY_SetBet(sliderValue * bet, () =>
				{
					UIHelper.Log("BACAY_SetBet is timeout", true);
					betValueTxt.text = Ultility.CoinToStringNoMark(currentBet);
					// Integer division: currentBet 250 with bet 100 gives 2.
					sliderBet.value = currentBet/bet;
				});
			}).SetId(SetBetTweenId);
		}
	}

	public void LIENG_fold_btn_click()
	{
		UIHelper.Loading(true);
		BuildWarpHelper.LIENG_UserFold(() =>
		{
			UIHelper.Log("LIENG_fold_btn_click request is time out", true);
			UIHelper.Loading(false);
		});
	}

	public void LIENG_call_btn_click()
	{
		UIHelper.Loading(true);
		BuildWarpHelper.LIENG_UserCall(() =>
		{
			UIHelper.Log("LIENG_call_btn_click request is time out", true);
			UIHelper.Loading(false);
		});
	}

	public void LIENG_raise_btn_click()
	{
		// Multiplier is kept within 1–10, so a slider value of 0.5 raises by exactly one bet.
		float koin = Mathf.Clamp(sliderBet.value, 1, 10) * GameUIController.GetRoomData().bet;
		UIHelper.Loading(true);
		BuildWarpHelper.LIENG_UserRaise(koin, () =>
		{
			UIHelper.Log("LIENG_raise_btn_click request is time out", true);
			UIHelper.Loading(false);
		});
	}
}
