/*
 * Drives a feedback form popup. Show registers a result callback on the network client and opens
 * the popup. Submit checks the text, builds a request from global user and device data plus the
 * chosen category, and sends it. The server's answer arrives through the callback, is queued, and
 * is handled on the next Update, where success clears and closes the form. Closing the form
 * detaches the callback so that later results are no longer delivered here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class melderia_feedback : MonoBehaviour
{
    public Button ButtonClose;
    public Text TextSubmit;
    public Button ButtonSubmit;
    public ToggleGroup ToggleS;
    public _PopupMessage PopUp;

    void Awake()
    {
        ButtonClose.onClick.AddListener(() =>
        {
            // The callback is detached before hiding, so a late result cannot reach a closed form.
            removeListener();
            PopUp.Hide();
        });
        ButtonSubmit.onClick.AddListener(() =>
        {
            SubmitFeedback();
        });
    }

    /// <summary>
    /// The queue is static and so shared by every instance. The callback adds to it and Update
    /// empties it, so result handling always runs during Update on Unity's main thread.
    /// </summary>
    public static readonly Queue<Action> ExecuteOnMainThread = new Queue<Action>();

    void Update()
    {
        // Runs every pending action each frame, including any added while the queue is being
        // emptied.
        while (ExecuteOnMainThread.Count > 0)
        {
            ExecuteOnMainThread.Dequeue()();
        }
    }

    void addListener()
    {
        // Assigning the handler replaces any earlier one, so only the form that called Show most
        // recently gets results.
        TemplateWarpClient._wc.onFeedbackDone = (status) =>
        {
            ExecuteOnMainThread.Enqueue(() =>
            {
                this.onFeedbackDone(status);
            });
        };
    }

    void removeListener()
    {
        TemplateWarpClient._wc.onFeedbackDone = null;
    }


    /// <summary>
    /// SUCCESS clears the text and closes the form; every other code shows the failure toast and
    /// keeps the form open for a retry.
    /// </summary>
    public void onFeedbackDone(int resultCode)
    {
        string toastMessage = string.Empty;
        Debug.Log("res code" + resultCode);
        switch (resultCode)
        {
            case (int)ResultCode.SUCCESS:
                toastMessage = "Gửi phản hồi thành công!";
                TextSubmit.text = string.Empty;
                removeListener();
                PopUp.Hide();
                break;
            default:
            case 9999:
                toastMessage = "Gửi phản hồi thất bại, vui lòng thử lại!";
                break;
        }
        UIHelper.Toast(toastMessage, 0);
    }


    public void Show()
    {
        addListener();
        PopUp.Show("Góp ý");
    }
    void SubmitFeedback()
    {
        if (String.IsNullOrEmpty(TextSubmit.text))
        {
            UIHelper.Toast("Bạn cần nhập đầy đủ thông tin");
            return;
        }
        else
        {
            // The text must have at least 24 characters; shorter input shows a toast and sends
            // nothing.
            if (TextSubmit.text.Length < 24)
            {
                UIHelper.Toast("Vui lòng mô tả chi tiết hơn thông tin");
                return;
            }
        }
        feedbackRequest req = new feedbackRequest();
        req.userId = Global._G.user.id;
        req.clientVersion = Global._G.clientVersion;
        req.platform = Global._G.platform;
        req.model = Global._G.model;
        req.content = TextSubmit.text;
        var allToggles = ToggleS.GetComponentsInChildren<Toggle>();
        // The first four toggles under the group map in order to the four feedback types, and the
        // first one found on decides the type.
        if (allToggles[0].isOn)
            req.type = (int)FeedbackType.USER_INTERFACE;
        else if (allToggles[1].isOn)
            req.type = (int)FeedbackType.GAME;
        else if (allToggles[2].isOn)
            req.type = (int)FeedbackType.ACCOUNT;
        else if (allToggles[3].isOn)
            req.type = (int)FeedbackType.OTHER;
        TemplateWarpRequestBuilder.feedback(req);
    }

}
