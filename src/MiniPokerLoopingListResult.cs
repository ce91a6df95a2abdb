/*
 * Copies card data into the card views in order; card i gets data i.
 */
using UnityEngine;
using UnityEngine.UI;

public class MiniPokerLoopingListResult : MonoBehaviour {
    public Card[] cards;
	// Use this for initialization
	void Start () {
    }
    public void SetData(params CardData[] cardDatas) {
        for(int i = 0; i < cardDatas.Length; ++i) {
            cards[i].SetData(cardDatas[i]);
        }
    }
}
