/*
 * Shows the player's inbox in a popup. It lists messages, opens one to read it, deletes one or
 * all, claims rewards singly or all at once, and replies to a sender. Awake registers four client
 * callbacks and requests page 0 with status -1; every reply is queued onto ExecuteOnMainThread and
 * run in Update on the main thread. Reads, deletes and claims each request the list again, and
 * onGetMessagesDone rebuilds every cell from that reply. Fields carry state between steps:
 * allMessages feeds delete-all, ReadMessage stores the ids that delete and reply use, and
 * messageClaimValue links a claim to the text of its result.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System;
using System.Globalization;

public class popup_message : MonoBehaviour
{
    public PopUpBehaviourScript pm;
    public PopUpBehaviourScript popup_readmess;
    public GameObject content;
    public GameObject cellMess;
    public melderia_sendMess popupSendMess;
    public Button btnReceiveAll;
    public Button btnDeleteAll;
    public Button btnReply;
    public Button btnDelete;
    public Text alrert;
    public Text contentReadmess;
    /// <summary>
    /// Cells from the last rebuild; the next rebuild uses its length to shrink the content height
    /// back before resizing.
    /// </summary>
    private GameObject[] listMess;
    /// <summary>
    /// Set by ReadMessage and used by DeleteMessage as the id to delete.
    /// </summary>
    private int selectdMessId;
    /// <summary>
    /// Sender of the last read message; ReplyMessage addresses the reply to this id.
    /// </summary>
    private int selectdFriendId;
    /// <summary>
    /// Reward amount of the pending claim; 0 marks a claim-all, and onClaimRewardDone picks its
    /// result text from this value.
    /// </summary>
    private float messageClaimValue;
    /// <summary>
    /// Latest list from the server, kept so DeleteAllMessage can collect every id.
    /// </summary>
    private List<Message> allMessages;

    public static readonly Queue<Action> ExecuteOnMainThread = new Queue<Action>();


    void Awake()
    {
        // Handlers are registered before the first request so its reply is caught.
        this.addListener();
        getMessageRequest messParams = new getMessageRequest();
        messParams.status = -1;
        messParams.page = 0;
        TemplateWarpRequestBuilder.getMessages(messParams);
        btnReceiveAll.onClick.AddListener(() => { ClaimAllMessage(); });
        btnDeleteAll.onClick.AddListener(() => { DeleteAllMessage(); });
        btnDelete.onClick.AddListener(() => { DeleteMessage(); });
        btnReply.onClick.AddListener(() => { ReplyMessage(); });
    }

    void Update()
    {
        while (ExecuteOnMainThread.Count > 0)
        {
            ExecuteOnMainThread.Dequeue().Invoke();
        }
    }

    private void addListener()
    {
        TemplateWarpClient._wc.onGetMessagesDone = (status, data) =>
        {
            ExecuteOnMainThread.Enqueue(() =>
            {
                this.onGetMessagesDone(status, data);
            });
        };

        TemplateWarpClient._wc.onReadMessageDone = (status, data) =>
        {
            ExecuteOnMainThread.Enqueue(() =>
            {
                this.onReadMessageDone(status, data);
            });
        };

        TemplateWarpClient._wc.onDeleteMessagesDone = (status) =>
        {
            ExecuteOnMainThread.Enqueue(() =>
            {
                this.onDeleteMessagesDone(status);
            });
        };

        TemplateWarpClient._wc.onClaimRewardDone = (status) =>
        {
            ExecuteOnMainThread.Enqueue(() =>
            {
                this.onClaimRewardDone(status);
            });
        };
    }

    /// <summary>
    /// Clearing the four handlers means later replies for these events are no longer queued for
    /// this popup.
    /// </summary>
    private void removeListener()
    {
        TemplateWarpClient._wc.onGetMessagesDone = null;
        TemplateWarpClient._wc.onReadMessageDone = null;
        TemplateWarpClient._wc.onDeleteMessagesDone = null;
        TemplateWarpClient._wc.onClaimRewardDone = null;
    }

    private void onGetMessagesDone(int resultCode, RootMessage rootMessages)
    {
        allMessages = rootMessages.messages;
        // The delete-all button, the claim-all button and the empty-list alert are all updated
        // from the reply before the result code is checked.
        btnDeleteAll.gameObject.SetActive(allMessages.Count >= 1 ? true : false);
        alrert.text = allMessages.Count < 1 ? "Chưa có tin nhắn" : string.Empty;
        int ClaimAbleMessageCt = 0;
        if (allMessages.Count >= 1)
        {
            for (int i = 0; i < allMessages.Count; i++)
            {
                // Only CLAIMABLE messages carry a reward; one or more enables the claim-all
                // button.
                if (allMessages[i].type == (int)MessageType.CLAIMABLE)
                {
                    ClaimAbleMessageCt = ClaimAbleMessageCt + 1;
                }
            }
        }
        btnReceiveAll.gameObject.SetActive(ClaimAbleMessageCt >= 1 ? true : false);
        if (resultCode == (int)ResultCode.SUCCESS)
        {
            if (listMess != null && listMess.Length > 0)
            {
                RectTransform listMessResize = content.GetComponent(typeof(RectTransform)) as RectTransform;
                // Dividing by the old cell count brings the height back to one row before it is
                // multiplied by the new count: 4 old cells at 400 give 100, and 6 new messages
                // then give 600.
                listMessResize.sizeDelta = new Vector2(listMessResize.sizeDelta.x, listMessResize.sizeDelta.y / listMess.Length);
                foreach (Transform child in content.transform)
                {
                    GameObject.Destroy(child.gameObject);
                }
                listMess = null;
            }
            if (allMessages.Count >= 1)
            {
                RectTransform listMessResizeEx = content.GetComponent(typeof(RectTransform)) as RectTransform;
                listMessResizeEx.sizeDelta = new Vector2(listMessResizeEx.sizeDelta.x, listMessResizeEx.sizeDelta.y * allMessages.Count);
            }
            // listMess is recreated on every successful reply, even an empty one, so its length
            // matches the current list.
            listMess = new GameObject[allMessages.Count];
            for (int i = 0; i < allMessages.Count; i++)
            {
                listMess[i] = Instantiate(cellMess);
                // Senders without an avatar fall back to the key "1" in the avatar dictionary.
                string avatar = "1";
                if (allMessages[i].senderAvatar != null)
                {
                    avatar = allMessages[i].senderAvatar;
                }

                // A status of 1 turns the cell's tag off; other statuses leave the tag untouched.
                if (allMessages[i].status == 1)
                {
                    listMess[i].GetComponent<melderia_message>().SetTag(false);
                }

                listMess[i].transform.SetParent(content.transform, false);
                string messageText = string.Empty;
                if (allMessages[i].type == (int)MessageType.NORMAL)
                {
                    messageText = "Người gửi : ";
                    string senderName = string.Empty;
                    string totalSenderName = allMessages[i].senderName;
                    // Names over 30 characters are cut to 28 plus "+", so a 35-character name
                    // shows 29 characters. Shorter names get a " - " separator before the title,
                    // which cut names do not.
                    if (totalSenderName.Length > 30)
                    {
                        senderName = totalSenderName.Substring(0, 28) + "+";
                    }
                    else
                    {
                        senderName = totalSenderName + " - ";
                    }
                    string title = string.Empty;
                    
                    // With no title, a placeholder is added to the text and title stays empty.
                    if (allMessages[i].title == null)
                    {
                        messageText = messageText + "(Unknown Message)";
                    }
                    else
                    {
                        string totalTitle = allMessages[i].title;
                        // Titles over 19 characters keep their first 17 plus "+", so a
                        // 25-character title becomes "(" + 17 characters + "+)".
                        if (totalTitle.Length > 19)
                        {
                            title = "(" + totalTitle.Substring(0, 17) + "+)";
                        }
                        else
                        {
                            title = "(" + totalTitle + ")";
                        }
                    }


                    messageText = messageText + senderName + title;
                    listMess[i].GetComponent<melderia_message>().SetIcon(avatar,ImageSheet.instance.avaDics);
                    // Ids are copied into locals inside the loop body so each click handler reads
                    // its own message.
                    int id = allMessages[i].id;
                    int senderId = allMessages[i].senderId;
                    listMess[i].GetComponent<melderia_message>().readMess.onClick.AddListener(() => { ReadMessage(1, id, senderId); });
                }
                else if (allMessages[i].type == (int)MessageType.CLAIMABLE)
                {
                    // Only claimable messages with status 0 get an icon, text and click handler;
                    // other claimable messages keep an empty text line.
                    if (allMessages[i].status == 0)
                    {
                        listMess[i].GetComponent<melderia_message>().SetIcon("icon_claim_message", ImageSheet.instance.iconDics);
                        messageText = allMessages[i].title + " - " + allMessages[i].content;
                        // Combined text over 67 characters is cut to 63 plus "+", so 80 characters
                        // become 64.
                        if (messageText.Length > 67)
                        {
                            messageText = messageText.Substring(0, 63) + "+";
                        }

                        int id = allMessages[i].id;
                        int value = allMessages[i].value;
                        listMess[i].GetComponent<melderia_message>().readMess.onClick.AddListener(() => { ClaimMessage((int)ClaimType.MESSAGE, id, value); });
                    }

                }
                string sendDate = "Ngày gửi: ";
                string converDate = allMessages[i].createdDate;
                sendDate = sendDate + converDate;
                listMess[i].GetComponent<melderia_message>().SetText(messageText, sendDate);
            }

        }
    }

    /// <summary>
    /// On success the title and content are shown in the reading popup, then the message count and
    /// the list are requested again so both refresh after the read.
    /// </summary>
    private void onReadMessageDone(int resultCode, RootMessage rootMessage)
    {
        Message message = rootMessage.message;
        if (resultCode == (int)ResultCode.SUCCESS)
        {
            string conent = "Tiêu đề: " + message.title + "\n";
            conent = conent + "Nội dung: " + message.content;
            contentReadmess.text = conent;
            popup_readmess.SetCellSize(1);
            popup_readmess.Show();
            TemplateWarpRequestBuilder.getUserMessageCount();
            var messParams = new getMessageRequest();
            messParams.status = -1;
            messParams.page = 0;
            TemplateWarpRequestBuilder.getMessages(messParams);
        }

        return;
    }

    public void closeReadMess()
    {
        popup_readmess.Hide();
    }

    /// <summary>
    /// The count and the list are requested again whatever the result, so the inbox is rebuilt
    /// after failures too.
    /// </summary>
    private void onDeleteMessagesDone(int resultCode)
    {
        TemplateWarpRequestBuilder.getUserMessageCount();
        string message = string.Empty;
        if (resultCode == (int)ResultCode.SUCCESS)
        {
            message = "Đã xóa tin nhắn thành công";
        }
        else
        {
            message = "Xóa tin nhắn thất bại, vui lòng thử lại";
        }
        UIHelper.Toast(message);
        var messParams = new getMessageRequest();
        messParams.status = -1;
        messParams.page = 0;
        TemplateWarpRequestBuilder.getMessages(messParams);
    }

    private void onClaimRewardDone(int resultCode)
    {
        string message = string.Empty;
        if (resultCode == (int)ResultCode.SUCCESS)
        {
            TemplateWarpRequestBuilder.getUserMessageCount();
            // A stored value of 0 selects the claim-all text, so a single message worth 0 also
            // gets that text.
            if (messageClaimValue == 0)
            {
                message = "Nhận toàn bộ phần thưởng thành công.";
            }
            else
            {
                // N0 with the vi-VN culture groups thousands with dots and drops decimals, so
                // 1500000 becomes "1.500.000".
                string value = messageClaimValue.ToString("N0", System.Globalization.CultureInfo.GetCultureInfo("vi-VN"));
                message = "Nhận thưởng thành công. Phần thưởng là " + value + " " + Global._G.chipName+ "";
            }
            // After a successful claim, the current user's info is requested again.
            var pRequest = new userRequest();
            pRequest.userId = Global._G.user.id;
            TemplateWarpRequestBuilder.getUserInfo(pRequest);
        }
        else if (resultCode == (int)ResponseData.CODE.REWARD_FAIL)
        {
            message = "Nhận thưởng thất bại";
        }
        else if(resultCode == (int)ResponseData.CODE.REWARD_TAKEN)
        {
            message = "Bạn đã nhận thưởng";
        }
        else
        {
            message = "Nhận thưởng thất bại (" + resultCode + ")"; 
        }
        // The result popup is shown and the list is requested again for every result code.
        UIHelper.ShowPopup("Nhận thưởng", message, string.Empty, null, string.Empty, null, string.Empty, null);
        var messParams = new getMessageRequest();
        messParams.status = -1;
        messParams.page = 0;
        TemplateWarpRequestBuilder.getMessages(messParams);
    }

    /// <summary>
    /// Besides sending the read request, this stores the message and sender ids that the delete and
    /// reply buttons act on afterwards.
    /// </summary>
    private void ReadMessage(int _type, int id, int senderId)
    {
        var pRequest = new messageRequest();
        pRequest.msgId = id;
        TemplateWarpRequestBuilder.readMessage(pRequest);
        selectdMessId = id;
        selectdFriendId = senderId;
    }

    private void DeleteMessage()
    {
        var dParams = new deleteMessRequest();
        // Sends whichever id the last ReadMessage stored.
        dParams.msgIds = selectdMessId.ToString();
        onConfirmDelMess(dParams);
    }

    private void DeleteAllMessage()
    {
        var dParams = new deleteMessRequest();
        for (int i = 0; i < allMessages.Count; i++)
        {
            // Each id except the last is followed by a comma, so ids 5, 8 and 9 add "5,8,9".
            if (i < allMessages.Count - 1)
            {
                dParams.msgIds = dParams.msgIds + allMessages[i].id + ",";
            }
            else if (i == allMessages.Count - 1)
            {
                dParams.msgIds = dParams.msgIds + allMessages[i].id;
            }
        }
        onConfirmDelMess(dParams);
    }

    private void ReplyMessage()
    {
        popupSendMess.id = selectdFriendId;
        popupSendMess.OnClear();
        popupSendMess.pm.Show("Gửi tin nhắn", string.Empty, string.Empty, null, string.Empty, null);
    }

    private void onConfirmDelMess(deleteMessRequest _params)
    {
        // Only the confirm button sends the delete; cancel passes a null action.
        UIHelper.ShowPopup("Xóa tin nhắn", "Bạn có đồng ý xóa tin nhắn ? Tin nhắn đã xóa không thể khôi phục", "Hủy bỏ", null, "Xóa", () => { onConfirm(_params); });

    }

    private void onConfirm(deleteMessRequest _params)
    {
        TemplateWarpRequestBuilder.deleteMessages(_params);
    }

    private void ClaimMessage(int _type, int id, int value)
    {
        // The value is stored before the request so onClaimRewardDone can name the amount.
        messageClaimValue = value;
        var pRequest = new claimRequest();
        pRequest.type = _type;
        // The message id travels as a string in value, the same field ClaimAllMessage fills with
        // "all".
        pRequest.value = id.ToString();
        TemplateWarpRequestBuilder.claimReward(pRequest);
    }

    private void ClaimAllMessage()
    {
        messageClaimValue = 0;
        var pRequest = new claimRequest();
        pRequest.type = (int)ClaimType.MESSAGE;
        pRequest.value = "all";
        TemplateWarpRequestBuilder.claimReward(pRequest);
    }

    public void OnShow()
    {
        pm.Show();
        pm.SetCellSize(1);
    }
    /// <summary>
    /// Re-runs list_game's own listener registration when that instance exists.
    /// </summary>
    public void OnHide()
    {
        if (list_game.instance != null)
        {
            list_game.instance.addListener();
        }
    }
}
