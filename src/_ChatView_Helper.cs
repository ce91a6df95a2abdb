/*
 * Runs the chat panel. Show toggles it through an animator flag, and SendChat sends the input text
 * to the current room or to general chat. FillData appends one entry per incoming message and
 * keeps at most ten. It also resizes the content area so the scroll view fits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class _ChatView_Helper : MonoBehaviour {

	public GameObject chatListView;

	public GameObject chatView;

	public GridLayoutGroup contentListView;

	public GameObject chatNofity;

	/// <summary>
	/// Tracks whether the panel is open; Show toggles it, and Update and FillData read it.
	/// </summary>
	bool isShow;

	public Button sendchatButton;
	public InputField inputField;

	/// <summary>
	/// Entries in arrival order, so index 0 is the oldest message.
	/// </summary>
	List<GameObject> objectList = new List<GameObject>();

    void OnDestroy()
    {
        Debug.Log("_ChatView_Helper was destroyed");
    }

	void Update() {

		// Return sends only while the panel is open.
		if(Input.GetKeyDown(KeyCode.Return) && isShow) {
			SendChat();
		}
	}

	public void Show() {
		isShow = !isShow;
		chatListView.GetComponent<Animator>().SetBool("isShow", isShow);

		// Opening the panel clears the new-message badge.
		if(isShow) {
			chatNofity.SetActive(false);
		}
	}

	public void Reset() {
		inputField.text = string.Empty;
	}

	/// <summary>
	/// Empty input sends nothing.
	/// </summary>
	public void SendChat() {
		if(!string.IsNullOrEmpty(inputField.text)) {
			// The button stays disabled until the send call runs its callback.
			sendchatButton.enabled = false; 
			string msg = inputField.text;
            // A room id above zero sends to that room; otherwise the overload without a room is
            // used.
            if (Global._G.currentRoom != null && Global._G.currentRoom.room != null && Global._G.currentRoom.room.id > 0)
            {
                BuildWarpHelper.SendChat(Global._G.currentRoom.room.id, msg, 0, string.Empty
				, () => sendchatButton.enabled = true);
            }
            else
            {   
                BuildWarpHelper.SendChat(msg, () => sendchatButton.enabled = true);
            }


		}
	}

	/// <summary>
	/// Empty messages are logged and dropped. A message from the local user also clears the input
	/// field.
	/// </summary>
	public void FillData(RootChatData chatData, bool updateSizeListView){
		if(string.IsNullOrEmpty(chatData.message)) {
		    Debug.LogError(GetType().Name + " - FillData: message is null or empty");
		    return;
		}
		
		if(chatData.userId == Global._G.user.id) {
		    Reset();
		}
		try {
		    // The badge appears only when a message arrives while the panel is closed.
		    chatNofity.SetActive(!isShow);
		    GameObject item = UnityEngine.Object.Instantiate(chatView);
		    
		    Text NameTxt = item.GetComponent<_ChatInListData>().NameTxt;
		    Text ChatTxt = item.GetComponent<_ChatInListData>().ChatTxt;
		    Text TimeTxt = item.GetComponent<_ChatInListData>().TimeTxt;
		    Image BackgroundImage = item.GetComponent<_ChatInListData>().BackgroundImage;
		    
		    NameTxt.text = chatData.userName;
		    ChatTxt.text = chatData.message;
		    TimeTxt.text = string.Empty;
		    // The local user's own messages get a different name and text colour.
		    if(chatData.userId == Global._G.user.id) {
				Color32 colorVangDongDam = new Color32(255,200,0, 255);
				NameTxt.color = colorVangDongDam;
		    	ChatTxt.color = Color.white;
		    }
		    item.transform.SetParent(contentListView.transform, false);
		    objectList.Add(item);
		    
		    // The eleventh entry drops the oldest one. It is removed from the list at once, so the
		    // count stays 10, while its object is destroyed two seconds later.
		    if(objectList.Count > 10) {
		    	Destroy(objectList.FirstOrDefault(), 2f);
		    	objectList.RemoveAt(0);
		    }
		    // Batch loads pass false here and resize once at the end.
		    if(updateSizeListView){
		    	UpdateSizeListView();
		    }
		}
		catch(Exception ex) {
		    UIHelper.Log("FillData(RootChatData chatData, bool updateSizeListView) throw ex: " + ex.Message, true);
		}
	}

	private void UpdateSizeListView() {
		var rectTransform = contentListView.GetComponent<RectTransform>();
    	var sizeContentListView = rectTransform.sizeDelta;
    	var gridlayout = contentListView.GetComponent<GridLayoutGroup>();
    	// Height is one row more than the entries; e.g. 10 entries, cell 60, padding 5 and 5 give
    	// 11 × 70 = 770.
    	sizeContentListView.y = (objectList.Count + 1) * (gridlayout.cellSize.y + gridlayout.padding.bottom + gridlayout.padding.top);
    	rectTransform.sizeDelta = sizeContentListView;
	}
	/// <summary>
	/// Adds each message without resizing, then resizes once if the list had any items.
	/// </summary>
	private void FillData(List<RootChatData> chatList) {
		if(chatList != null && chatList.Any()) {
    		foreach(var item in chatList) {
    			FillData(item, false);
    		}
		    UpdateSizeListView();
		}
	}
}
