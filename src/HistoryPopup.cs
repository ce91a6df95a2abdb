/*
 * Rebuilds the history popup from past rounds, destroying old rows, creating one row per round
 * under the panel, writing tallies to the count labels and showing the popup.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class HistoryPopup : MonoBehaviour {
    public Text[] potsCountTxt;
    public Transform historyPanel;
    public Sprite[] spriteImages;
    public GameObject itemPrefab;
    public CASINOGameType gameType;
    List<GameObject> historyItems = new List<GameObject>();

    void Start () {		
	}

    public void SetData(List<CasinoVi> history) {
        foreach (var item in historyItems) {
            Destroy(item);
        }

        historyItems.Clear();
        
        if (gameType == CASINOGameType.XOCDIA) {     
            foreach (var his in history) {
                var item = Instantiate(itemPrefab);
                item.transform.SetParent(historyPanel, false);

                // mainPot is 1-based, and the row count before adding is this row's index, so
                // every row but the last is faded.
                item.GetComponent<XocdiaHistoryItem>().SetData(spriteImages[his.mainPot - 1], historyItems.Count < history.Count - 1); 
                historyItems.Add(item);
            }

            // Odd mainPot values are counted in the first label, even ones in the second.
            potsCountTxt[0].text = history.Count(x => x.mainPot % 2 == 1) + string.Empty;
            potsCountTxt[1].text = history.Count(x => x.mainPot % 2 == 0) + string.Empty;

        }else {           
            foreach (var his in history) {
                var item = Instantiate(itemPrefab);
                item.transform.SetParent(historyPanel, false);

                item.GetComponent<BaucuaHistoryItem>().SetData(historyItems.Count < history.Count - 1, his.faces.Select(f => spriteImages[f - 1]).ToArray()); 
                historyItems.Add(item);
            }

            for (int i = 0; i < potsCountTxt.Length; i++) {
                // Label i counts faces equal to i + 1 across all rounds, so a round with faces 2,
                // 2, 5 adds 2 to label 1.
                potsCountTxt[i].text = history.Sum(x => x.faces.Count(f => f == i + 1)) + string.Empty;
            }
        }

        gameObject.SetActive(true);
    }

    public void QuitClick() {
        gameObject.SetActive(false);
    }
}
