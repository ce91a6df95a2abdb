/*
 * Runs the player list panel. Show toggles it and, on opening, requests the players in the room.
 * FillData builds one entry per player, sorted by the chosen chip type, and sizes the content
 * area. ClearList removes the entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class _PlayerList_Helper : MonoBehaviour {
    public GameObject playerListView;

	public GameObject playerDetail;

    public GridLayoutGroup contentListView;

    bool isShow;

    public List<GameObject> objectList;

    private static Action aad;

    public void Show(){
		isShow = !isShow;
		playerListView.GetComponent<Animator>().SetBool("isShow", isShow);

        // Only opening asks for data; the callback runs on timeout and just logs.
        if(isShow)
        {
            BuildWarpHelper.CASINO_GetPlayerInRoom(() => {
                UIHelper.Log("CASINO_GetPlayerInRoom is time out", true);
            });
        }
	}

	public void ClearList(){

		foreach(var item in objectList) {
			// Objects are destroyed two seconds later, but the list is emptied at once.
			Destroy(item, 2f);
		}

		objectList.Clear();
	}
                        
	/// <summary>
	/// A null or empty list leaves the panel unchanged.
	/// </summary>
	public void FillData(List<UserData> playerList, int chipType) {
		if(playerList != null && playerList.Any()) {
			// chipType 1 sorts by gold, and any other value by koin, highest first.
			var newplayerList = playerList.OrderByDescending(x => chipType == 1 ? x.gold : x.koin).ToList();
			
    		foreach(var item in newplayerList) {	
				
				GameObject obj = Instantiate(playerDetail);
				
				_PlayerInListData entry = obj.GetComponent<_PlayerInListData>();

				// A Facebook id takes priority; otherwise a named avatar is used if the sprite
				// sheet has it.
				if(!string.IsNullOrEmpty(item.faceBookId)) {
					StartCoroutine(Ultility.GetFBProfilePicture(item.faceBookId, entry.AvatarImage));	
				}
				else if (!string.IsNullOrEmpty(item.avatar) && ImageSheet.instance.avaDics.ContainsKey(item.avatar)) {
					entry.AvatarImage.sprite = ImageSheet.instance.avaDics[item.avatar];
				}
				string displayName = item.displayName;
				int nameMaxLength = 20;
				// Names over 20 characters keep their first 20 plus "...", for 23 in all.
				if(displayName.Length > nameMaxLength) {
					displayName = displayName.Substring(0, nameMaxLength) + "...";
				}
				entry.NameTxt.text = displayName;
				entry.MoneyTxt.text = Ultility.CoinToStringNoMark(chipType == 1 ? item.gold : item.koin);
				
				obj.transform.SetParent(contentListView.transform, false);
    			objectList.Add(obj);
    		}
    		var size = contentListView.GetComponent<RectTransform>().sizeDelta;
    		// Height is one row more than this call's player count, with no padding or spacing
    		// added.
    		size.y = (playerList.Count + 1) * contentListView.GetComponent<GridLayoutGroup>().cellSize.y;
    		contentListView.GetComponent<RectTransform>().sizeDelta = size;
		}
	}

	/// <summary>
	/// Plain data holder with id, name and koin.
	/// </summary>
	public class PlayerInServer {
		public string id;
		public string name;
		public long koin;
	}
}
