/*
 * Runs a send-message form addressed to the user in id. Awake wires the buttons and registers the
 * send-result callback on the network client. OnSend checks both fields and sends the message. The
 * result is queued and handled in Update, which shows a toast and hides the form whether or not
 * the send succeeded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class melderia_sendMess : MonoBehaviour {

	public _PopupMessage pm;
	public GameObject popupSendMess;
    public InputField title;
    public InputField content;
    public Button btnClose;
    public Button btnSend;
	public int id;

	void Awake () {
		
		btnClose.onClick.AddListener(() =>
        {
            OnClose();
        });

		btnSend.onClick.AddListener(() =>
        {
            OnSend();
        });

		// Set once in Awake and not cleared in this class; it replaces any earlier handler.
		TemplateWarpClient._wc.onSentMessageDone = (status) =>
        {
            ExecuteOnMainThread.Enqueue(() =>
            {
                this.onSentMessageDone(status);
            });
        };
	}

    /// <summary>
    /// The queue is static, so all instances share it; the network callback adds actions and Update
    /// runs them in the frame loop.
    /// </summary>
    public static readonly Queue<Action> ExecuteOnMainThread = new Queue<Action>();

    void Update()
    {
        while (ExecuteOnMainThread.Count > 0)
        {
            ExecuteOnMainThread.Dequeue()();
        }
    }

    public void OnClose()
    {
        pm.Hide();
    }

    void OnSend()
    {
        // An empty title or empty content shows a toast and sends nothing.
        if(title.text == string.Empty || content.text == string.Empty)
        {
            UIHelper.Toast("Tiêu đề và nội dung không được trống");
            return;
        }
        sendMessageRequest request = new sendMessageRequest();
        request.userId = id;
        request.title = title.text;
        request.message = content.text;
        TemplateWarpRequestBuilder.sendMessage(request);
    }

    void onSentMessageDone(int resultCode)
    {
        string toastMessage = string.Empty;
        switch (resultCode)
        {
            case (int)ResultCode.SUCCESS:
                toastMessage = "Gửi tin nhắn thành công";
                break;
            default:
            case 9999:
                toastMessage = "Gửi tin nhắn thất bại, vui lòng thử lại";
                break;
        }
        UIHelper.Toast(toastMessage);
        this.OnClose();
    }

    public void OnClear()
    {
        title.text = string.Empty;
        content.text = string.Empty;
    }
}
