/*
 * Runs a change-password panel. The update button checks three input fields locally, then sends
 * the old and new password through TemplateWarpRequestBuilder. The server's reply comes back
 * through a callback that Awake registers on TemplateWarpClient._wc. That callback only enqueues
 * work, and Update drains the queue, so the result toast and the panel close run inside the frame
 * loop whatever result code arrives.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;

public class changepass : MonoBehaviour
{
    public Button btnClose;
    public Button btnUpdate;
    public InputField textOldPass;
    public InputField textNewPass;
    public InputField textRePass;
    public GameObject EmptyGO;
    public _PopupMessage pm;

    private InputField currentSelect;
    private List<InputField> listInput;

    /// <summary>
    /// Shared by every instance of this class; the client callback fills it and Update empties it
    /// in arrival order.
    /// </summary>
    public static readonly Queue<Action> ExecuteOnMainThread = new Queue<Action>();
    // Use this for initialization
    void Awake()
    {
        // The callback is installed before OnSend can send anything, so a reply always finds a
        // handler while this panel exists.
        addListener();
        btnClose.onClick.AddListener(() => { OnClose(); });
        btnUpdate.onClick.AddListener(() => { OnSend(); });
        listInput = new List<InputField>();
        listInput.Add(textOldPass);
        listInput.Add(textNewPass);
        listInput.Add(textRePass);
    }

    void Update()
    {
        while (ExecuteOnMainThread.Count > 0)
        {
            // Count is rechecked on each pass, so an action that enqueues another one is run in
            // the same drain loop.
            ExecuteOnMainThread.Dequeue()();
        }
    }
    private void addListener()
    {
        TemplateWarpClient._wc.onChangePasswordDone = (status) =>
        {
            ExecuteOnMainThread.Enqueue(() =>
            {
                onChangePasswordDone(status);
            });
        };
    }

    private void removeListener()
    {
        // Assigning null replaces whatever handler is currently installed, including one set by
        // another screen.
        TemplateWarpClient._wc.onChangePasswordDone = null;
    }

    private void onChangePasswordDone(int resultCode)
    {

        string alert = string.Empty;
        // Known codes map to specific messages; any other code, including a failed connection,
        // gets the generic failure text.
        if (resultCode == (int)MessageID.SUCCESS)
        {
            alert = "Đổi mật khẩu thành công";
        }
        else if (resultCode == (int)MessageID.PASSWORD_NOT_MATCH)
        {
            alert = "Mật khẩu cũ không đúng, vui lòng nhập lại";
        }
        else if (resultCode == (int)MessageID.PASSWORD_LENGTH_ERROR)
        {
            alert = "Mật khẩu phải từ 4 đến 12 kí tự";
        }
        else if (resultCode == (int)MessageID.NEW_PASSWORD_AND_OLD_MATCH)
        {
            alert = "Mật khẩu mới không được trùng với mật khẩu cũ";
        }
        else
        {
            alert = "Đổi mật khẩu thất bại, vui lòng thử lại";
        }



        UIHelper.Toast(alert, 0);
        // The panel closes after every reply, so a failed attempt also dismisses it and the user
        // must reopen it to retry.
        OnClose();
    }
    private void OnClose() {
        pm.Hide();
    }

    private void OnSend()
    {
        // The empty-field and mismatch checks run locally, and a request is built only when both
        // pass; the repeat field is compared but never sent.
        if (textOldPass.text == string.Empty || textNewPass.text == string.Empty || textRePass.text == string.Empty)
        {
            UIHelper.Toast("Bạn cần nhập đầy đủ thông tin", 0);
        }
        else if (textNewPass.text != textRePass.text)
        {
            UIHelper.Toast("Mật khẩu mới và mật khẩu nhập lại khác nhau, vui lòng nhập lại", 0);
        }
        else
        {
            var _params = new changepassRequest();
            _params.oldPassword = textOldPass.text;
            _params.newPassword = textNewPass.text;
            TemplateWarpRequestBuilder.changePassword(_params);
        }

    }
    /// <summary>
    /// Clears all three fields, after which OnSend rejects a send until they are filled again.
    /// </summary>
    public void OnClear() {
        textOldPass.text = string.Empty;
        textNewPass.text = string.Empty;
        textRePass.text = string.Empty;
    }
}
