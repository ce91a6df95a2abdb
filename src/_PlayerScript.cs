/*
 * Drives one player seat. It shows name, avatar, money, rank and star, a turn countdown,
 * chip-change and status effects, and a toast. SetData fills or empties the seat from a UserData,
 * and Reset returns it to an empty seat with id 0. Clicks go to GameUIController with the seat's
 * user id, except in popup use.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class _PlayerScript : MonoBehaviour {

	public Image avatarImg;
	public bool isTurn { get; set;}
	public bool isInGame { get; set;}
	public Image coolDownImg;
	public Image ownerImg;
	public Image rankImg;
	public Sprite[] rankImgs;
	public Image starImg;
	public Sprite[] starImgs;
	public Image efxBackground;
	public Text nameTxt;
	public Text moneyTxt;
	public Text chipChangeTxt;
	
	public Text statusChangeTxt;
	
	public MessageToast userToast;
	
	public bool isPopup;
	public UserData Data;
	
	void Awake() {
		// An id of 0 marks an empty seat, here and in SetData.
		Data = new UserData {id = 0};
		// The listener reads Data when clicked, so it follows later SetData calls.
		GetComponent<Button>().onClick.AddListener(() => {
			if(Data!= null && GameUIController.Instance != null && !isPopup) {
				GameUIController.Instance.Avatar_Click(Data.id);
			}
		});
	}
	void SetEnable(bool enable)
	{
		gameObject.SetActive(enable);
		// Hidden seats are also marked static, and shown seats are unmarked.
		gameObject.isStatic = !enable;
	}
	/// <summary>
	/// A chip change of 0 hides the chip text, and null user data leaves the money label unchanged.
	/// </summary>
	public void Reset() {
		Data = new UserData {id = 0};
		SetTurn(false);
		SetEffect(string.Empty, false, false);
		SetChipChange(0, null, 0);
	}
	// set Data in game view
	public void SetData(UserData u, bool _isInGame = true) {
		// Only the in-game path forces the name and money labels visible.
		isInGame = _isInGame;
		//Init data for online game
		if (isInGame) {
			nameTxt.gameObject.SetActive(true);
			moneyTxt.gameObject.SetActive(true);
		}
		//nếu k có data mặc định là thằng chơi đó ngồi không
		if(u == null || u.id == 0) {
			// Resetting before hiding clears turn, effects and chip text left from the last user.
			Reset();
			SetEnable(false);
		}
		else {
			//Ngược lại thằng đó đang ngồi
			if (!gameObject.activeSelf) {
				SetEnable(true);
			}
			Data = null; 
			Data = u;
			
			//cắt ngắn name nếu dài quá 15 kí tự
			if(nameTxt != null && !string.IsNullOrEmpty(Data.displayName)) {
				// A 20-character name shows as its first 12 characters plus "...", 15 in all.
				int nameMaxLength = 15;
				if(Data.displayName.Length > nameMaxLength) {
					nameTxt.text = Data.displayName.Substring(0, nameMaxLength-3) + "...";
				}
				else {
					nameTxt.text = Data.displayName;
				}
			}

			if(!string.IsNullOrEmpty(u.faceBookId)) {
				StartCoroutine(Ultility.GetFBProfilePicture(u.faceBookId, avatarImg));
			}
			else if(!string.IsNullOrEmpty(Data.avatar) && ImageSheet.instance.avaDics.ContainsKey(Data.avatar)) {
				avatarImg.sprite = ImageSheet.instance.avaDics[Data.avatar];
			}
			// Passing false gives the avatar alpha 50, which is drawn semi-transparent.
			SetReady(false);
			SetOwner(Data.owner);
			SetRank(Data.allLevel);
			SetStar(Data.allLevel);
		}
	}
	/// <summary>
	/// interval is both the starting fill and the countdown length in seconds, scaled against
	/// maxInterval.
	/// </summary>
	public void SetTurn(bool turn, float interval = 0, float maxInterval = 30) {
		isTurn = turn;
		if (coolDownImg == null) {
			return;
		}
		if(isTurn && interval != 0) {
			// e.g. interval 15 of 30 gives 0.5 × 0.75 = 0.375; anything at or above maxInterval
			// starts at 0.75.
			float value = interval >= maxInterval ? 1f : (interval / maxInterval);
			value *= 0.75f;
			coolDownImg.fillAmount = value;
			// The tween is tagged with this seat, so the DOTween.Kill(this) call stops it.
			DOVirtual.Float(value, 0f, interval, (float amount) =>
			{
				coolDownImg.fillAmount = amount;
			}).SetId(this);
		}
		else
		{
			// Turn off or a zero interval stops the countdown and empties the fill.
			DOTween.Kill(this);
			coolDownImg.fillAmount = 0;
		}
	}
	/// <summary>
	/// Only in-game seats change opacity. True gives full alpha and false gives alpha 50.
	/// </summary>
	public void SetReady(bool unready) {
		if (avatarImg != null && isInGame) 
		{
			if(unready){
				avatarImg.color = new Color32(255, 255, 255, 255);
			} else {
				avatarImg.color = new Color32(255, 255, 255, 50);
			}
		}
	}
	public void SetOwner(bool owner) {
		if(ownerImg != null) {
			ownerImg.gameObject.SetActive(owner);
		}
	}
	public void SetStatus(string str) {
		userToast.SetData(str);
	}
	/// <summary>
	/// Negative coin hides and then reshows the text; zero only hides it.
	/// </summary>
	public void SetChipChange(int coin, UserData userData, int chipType, bool isAutoHide = true) {
		if(coin <= 0) {
			chipChangeTxt.gameObject.SetActive(false);
		}
		if(coin != 0) {
			chipChangeTxt.gameObject.SetActive(true);
			chipChangeTxt.transform.localScale = Vector3.one;
			// Kills earlier scale tweens so an old auto-hide cannot clear this new value.
			chipChangeTxt.transform.DOKill();
			var gradient = chipChangeTxt.GetComponent<Gradient>();
			gradient.bottomVertex = coin > 0 ? new Color(255f / 255, 210f / 255, 0, 255f / 255) : Color.gray;
			chipChangeTxt.text = Ultility.CoinToString(coin);
			
			if(isAutoHide) {
				// After a 4-second delay the text shrinks over half a second, then clears and
				// hides.
				chipChangeTxt.transform.DOScale(Vector3.one * 0.3f, 0.5f).SetEase(Ease.OutCubic).SetDelay(4f).OnComplete(()=> {
					chipChangeTxt.text = string.Empty;
					chipChangeTxt.gameObject.SetActive(false);
				});
			}
		}
		// chipType 0 shows koin and any other value gold, the reverse of the player list's flag.
		if(userData != null) {
			SetCoin(chipType == 0 ? userData.koin : userData.gold);
		}
	}
	public void SetCoin(long coin) {
		if (moneyTxt != null) {
			moneyTxt.text = Ultility.FormatNumber(coin);
		}
	}
	public void SetEffect(string content, bool hasEfxBg, bool win) {
		// Empty content hides both the text and the background.
		if(string.IsNullOrEmpty(content)) {
			statusChangeTxt.gameObject.SetActive(false);
			efxBackground.gameObject.SetActive(false);
			return;
		}

		if (statusChangeTxt != null) {
			statusChangeTxt.gameObject.SetActive(true);
			statusChangeTxt.text = content;
			statusChangeTxt.GetComponent<Gradient>().bottomVertex = win ? new Color(255f / 255, 210f / 255, 0, 255f / 255) : Color.gray;
			// The background is only turned on here; it goes off only through empty content.
			if(hasEfxBg && efxBackground != null) {
				efxBackground.gameObject.SetActive(true);
			}
    	}
	}
	
	public void SetRank(int level) {
		// Levels are capped at 40 and grouped by tens, e.g. 27 gives 2 and 40 or more gives 4.
		int i = Mathf.Min(level, 40) / 10;
		rankImg.sprite = rankImgs[i];
	}
	
	public void SetStar(int level) {
		if(level == 0) {
			starImg.sprite = starImgs[0];
		}
		else {
			// Non-zero levels use the last digit plus one, e.g. 27 gives 8 and 10 gives 1, while
			// level 0 uses index 0.
			int i = (level % 10) + 1;
			starImg.sprite = starImgs[i];
		}	
 	}
}
