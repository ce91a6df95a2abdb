/*
 * Tracks the chips bet on one door, shows its rounded bet totals, fades its artwork, and runs the
 * win effect and lucky label on DOTween timers.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Door : MonoBehaviour {
    public Transform[] chipsTransform;
    public Text txtAllBet;
    public Text txtOwnerBet;
    public Text txtLucky;
    public Animator winEfx;
    public Image background;
    public Image image;

    public int[] chipPerColumns;
    public List<ChipSprite> chipOnColumn;
    public List<ChipSprite> chipOnArea;

    float bgAlpha;

    void Start () {
        chipOnColumn = new List<ChipSprite>();
        chipOnArea = new List<ChipSprite>();
        // Columns 0 to 3 plus slot 4, whose chips go to chipOnArea.
        chipPerColumns = new int[5];
        // Starting background alpha, the base that SetAlpha scales.
        bgAlpha = background.color.a;
    }
	
	void Update () {

    }

    public int ChipCountAt(int column) {
        return chipPerColumns[column];
    }

    public void AddChip(int column, ChipSprite chip, bool addToList = true) {
        chipPerColumns[column]++;

        // Slot 4 chips are listed even when addToList is false, while lower columns are listed
        // only when it is true, though every column is counted.
        if (column >= 4) {
            chipOnArea.Add(chip);
        }
        else if (addToList) {
            chipOnColumn.Add(chip);
        }

    }

    public void SetAlpha(float alpha) {
        var bgColor = background.color;
        var imageColor = image.color;

        // With a starting alpha of 0.8 and alpha 0.5 the background gets 0.4, while the image gets
        // 0.5.
        bgColor.a = alpha * bgAlpha;
        imageColor.a = alpha;

        background.color = bgColor;
        image.color = imageColor;
    }

    public void SetAllBet(int bet) {
        // Integer division already drops the remainder, so 1,299 shows as 1,000.
        var round = Mathf.FloorToInt(bet / 500) * 500;
        txtAllBet.text = round.CoinToString().Replace("+", string.Empty);
    }

    public void SetOwnerBet(int bet) {
        var round = Mathf.FloorToInt(bet / 500) * 500;
        txtOwnerBet.text = round.CoinToString().Replace("+", string.Empty);
    }

    public void Reset() {

        for (int i = 0; i < chipPerColumns.Length; i++) {
            chipPerColumns[i] = 0;
        }

        chipOnArea.Clear();
        chipOnColumn.Clear();

        // The win effect stays up two seconds after a reset before shrinking away.
        DOVirtual.DelayedCall(2, () => SetWin(false));
    }

    public void SetWin(bool win) {
        if (win) {
            winEfx.gameObject.SetActive(win);
            // Killing a running shrink first keeps its completion from hiding the effect just
            // shown.
            winEfx.transform.DOKill();
            winEfx.transform.localScale = Vector3.zero;
            winEfx.transform.DOScale(Vector3.one, 0.3f);
        } else if (winEfx.gameObject.activeSelf) {
            winEfx.transform.DOKill();
            winEfx.transform.DOScale(Vector3.zero, 0.3f).OnComplete(() =>
            {
                winEfx.gameObject.SetActive(false);
            });
        }
    }

    public void SetLucky(bool isShow, int rate = 2, float delay = 0) {
        if (!isShow) {
            txtLucky.gameObject.SetActive(false);
        } else {
            txtLucky.gameObject.SetActive(true);
            txtLucky.text = "x" + rate;
            // Cancels an earlier hide timer for this door so it cannot hide the label just shown,
            // and a delay of 0 leaves it visible.
            DOTween.Kill(this);
            if (delay != 0) {
                DOVirtual.DelayedCall(delay, () =>
                {
                    txtLucky.gameObject.SetActive(false);
                }).SetId(this);
            }
        } 
    }
}
