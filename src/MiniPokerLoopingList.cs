/*
 * Runs a mini-poker spin on top of ZenLoopingList. DoSpin spawns one card item per result and
 * scrolls the list down in two tweens. It then recycles the first entries of allItems and hides
 * itself. It passes the card data of the items left to the result panel and shows that panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class MiniPokerLoopingList : ZenLoopingList {
	[HideInInspector]
	public Vector2 spacing;
	public override void Start()
	{
		base.Start();
		// Read after base.Start so the grid's spacing is ready for the scroll distance in DoSpin.
		spacing = GetComponent<GridLayoutGroup>().spacing;
	}
	public override IEnumerator DoSpin(float time, int[] results) {
		// Integer Range excludes the upper bound, so the extra overshoot is from -50 up to 49.
		var offset = UnityEngine.Random.Range(-50, 50);
		var count = results.Length;
		for(int i = 0; i < results.Length; ++i) {
			// Each result encodes card and face, e.g. 13 gives card 13/4+1 = 4 and face 13%4+1 =
			// 2.
			allItems.Add(CreateItem(transform, (Mathf.FloorToInt(results[i] / 4)) + 1, (results[i] % 4) + 1));
		}
		//wait spinning
		yield return new WaitForSeconds(0.1f);
		var origin = rect.localPosition;
		var yNext = rect.localPosition.y;
		// Scrolls one cell plus spacing per result, e.g. 5 results, cell 100, spacing 10 give -550
		// plus the offset.
		yNext += - count * (cellSize.y + spacing.y) + offset;
		rect.DOLocalMoveY(yNext, time, false).SetEase(Ease.InOutCubic).SetId(Minigame.MinigameTweenId).OnComplete(()=> {
			// The second tween takes the random offset back out, so the list settles exactly count
			// rows down.
			yNext = rect.localPosition.y - offset;
			rect.DOLocalMoveY(yNext, UnityEngine.Random.Range(0.3f, 0.6f), false).SetEase(Ease.InOutSine).SetId(Minigame.MinigameTweenId).OnComplete(()=> {
				var _toRecycles = new List<GameObject>();
				// Removes the first count entries of allItems, whatever they were before this
				// spin.
				for(int i = 0; i < count; ++i) {
					_toRecycles.Add(allItems[i]);
				}
				for(int i = 0 ; i < _toRecycles.Count; ++i) {
					//recycle
					allItems.Remove(_toRecycles[i]);
					_toRecycles[i].Recycle();
				}
				#region result panel
				base.gameObject.SetActive(false);
				// Restores the start position while hidden, so the next spin scrolls from the same
				// place.
				rect.localPosition = origin;
				resultPanel.GetComponent<MiniPokerLoopingListResult>().
					SetData((from x in allItems select x.GetComponent<Card>().cardData).ToArray());
				resultPanel.SetActive(true);
				#endregion
			});
		});
	}
	private GameObject CreateItem(Transform transform, int card, int face)
	{
        // The spawned item is returned even if setup throws; the error is only logged.
        var item = itemPrefab.Spawn();
        try {
			item.GetComponent<Card>().SetData(new CardData(card, face));
        	item.transform.SetParent(transform, false);
        }
        catch(Exception ex) {
            UIHelper.Log("LoopingList / CreateItem ex: " + ex.Message, true);
        }
        return item;
	}
}
