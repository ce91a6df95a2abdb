/*
 * Drives one player's seat at a card table. Most setters pass straight through to the attached
 * playerUI. The seat itself keeps the remaining-card badge, the bet label and chip icon, and a
 * world position taken from its object name. Reset returns the seat to idle by clearing the card
 * count, turn timer, effect text and chip change.
 */
using MsgPack.Serialization;
using System;
using UnityEngine;
using UnityEngine.UI;
public class Gamer_Script : MonoBehaviour
{
    public Text remainCardTxt;
    public GameObject CardUI;

    public _PlayerScript playerUI;
    public Vector3 showCardDirection;

    public Transform PHOM_submitCardsTransform;
    public Transform[] PHOM_suitesTransform;
    public int suiteCount;

    public Image chipTypeImage;
    public Text BACAY_BetTxt;

    /// <summary>
    /// Offsets the seat by two units according to its name, checked in the order Left, Right, Top.
    /// A seat at (5,0,0) whose name contains Right yields (7,0,0), and any other name leaves the
    /// position unchanged.
    /// </summary>
    public Vector3 Position
    {
        get
        {
            var tmp = Vector3.zero;
            var name = gameObject.name;
            if (name.Contains("Left"))
                tmp = Vector3.left * 2;
            else if (name.Contains("Right"))
                tmp = Vector3.right * 2;
            else if (name.Contains("Top"))
                tmp = Vector3.up * 2;
            return gameObject.transform.position + tmp;
        }
    }

    void SetEnable(bool enable)
    {
        gameObject.SetActive(enable);
        gameObject.isStatic = !enable;
    }

    public void Reset()
    {
        SetRemainCard(0);
        SetTurn(false, 0, 30);
        SetEffect(string.Empty, false, false);
        SetChipChange(0, null, 0);
    }

    public void SetData(UserData userData)
    {
        // The seat is shown only when there is a user, but playerUI still receives the value,
        // including null.
        SetEnable(userData != null);
        playerUI.SetData(userData, true);
    }

    public void SetReady(bool unready)
    {
        playerUI.SetReady(unready);
    }

    public void SetCoin(long coin)
    {
        playerUI.SetCoin(coin);
    }

    public void SetRemainCard(int remainCardCount)
    {
        // Zero and negative counts hide the badge and store 0. The text keeps its old number while
        // the badge is hidden.
        if (remainCardCount <= 0)
        {
            if (CardUI != null) CardUI.SetActive(false);
            if (playerUI.Data != null) playerUI.Data.remainCardCount = 0;
        }
        else
        {
            if (CardUI != null && !CardUI.activeSelf) CardUI.SetActive(true);
            if (remainCardTxt != null) remainCardTxt.text = remainCardCount + string.Empty;
            if (playerUI.Data != null) playerUI.Data.remainCardCount = remainCardCount;
        }
    }

    public void SetStatus(string str)
    {
        playerUI.SetStatus(str);
    }

    public void SetTurn(bool isTurn, float interval = 0, float maxInterval = 30)
    {
        playerUI.SetTurn(isTurn, interval, maxInterval);
    }

    public void SetChipChange(int coin, UserData userData, int chipType, bool isAutoHide = true)
    {
        playerUI.SetChipChange(coin, userData, chipType, isAutoHide);
    }

    public void SetEffect(string content, bool hasEfxBg, bool win)
    {
        playerUI.SetEffect(content, hasEfxBg, win);
    }

    public void SetOwner(bool owner)
    {
        playerUI.SetOwner(owner);
    }

    public void SetBACAYBet(int bet, int chipType)
    {
        if (BACAY_BetTxt != null)
        {
            BACAY_BetTxt.text = Ultility.CoinToStringNoMark(bet);
            // The label's parent is visible only for a positive bet. Chip type 1 hides the chip
            // icon, and any other type shows it.
            BACAY_BetTxt.gameObject.transform.parent.gameObject.SetActive(bet > 0);
        }
        if (chipTypeImage != null)
        {
            chipTypeImage.gameObject.SetActive(chipType != 1);
        }
    }
}
