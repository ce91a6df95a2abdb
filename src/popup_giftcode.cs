/*
 * Runs a popup where the player types a gift code and submits it to the server. Awake wires the
 * buttons and replaces the shared client's gift-code callback with one that queues the reply onto
 * ExecuteOnMainThread. Update drains that queue on the main thread, where onGiftCodeDone reports
 * failures in a toast and closes the popup.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System;

public class popup_giftcode : MonoBehaviour
{
    public _PopupMessage pm;
    public InputField giftCode;
    public Button btnClose;
    public Button btnSend;

    /// <summary>
    /// Static queue shared by every popup_giftcode instance; the network callback fills it and
    /// Update empties it.
    /// </summary>
    public static readonly Queue<Action> ExecuteOnMainThread = new Queue<Action>();

    void Awake()
    {
        btnClose.onClick.AddListener(() => { OnClose(); });
        btnSend.onClick.AddListener(() => { OnSend(); });
        TemplateWarpClient._wc.onGiftCodeDone = (status) =>
        {
            ExecuteOnMainThread.Enqueue(() =>
            {
                this.onGiftCodeDone(status);
            });
        };
    }

    void Update()
    {
        while (ExecuteOnMainThread.Count > 0)
        {
            ExecuteOnMainThread.Dequeue().Invoke();
        }
    }

    public void OnClose()
    {
        pm.Hide(null, false);
    }

    public void OnShow()
    {
        pm.Show("GIFTCODE", string.Empty, string.Empty, null, string.Empty, null);
    }

    private void OnSend()
    {
        // Only an exactly empty field is rejected; text made only of spaces is still sent to the
        // server.
        if (giftCode.text == string.Empty) 
            UIHelper.Toast("Giftcode không được trống");
        else
        {
            var giftCodeparams = new giftCodeRequest();
            giftCodeparams.code = giftCode.text;
            TemplateWarpRequestBuilder.enterGiftCode(giftCodeparams);
        }
    }

    /// <summary>
    /// SUCCESS closes silently; known codes get specific toasts, others show the numeric
    /// code. The popup closes in every case.
    /// </summary>
    private void onGiftCodeDone(int resultCode)
    {
        if (resultCode != (int)ResultCode.SUCCESS)
        {
            string message = string.Empty;
            if (resultCode == (int)ResponseData.CODE.GIFTCODE_NOT_TRUE)
            {
                message = "Xin lỗi hệ thống không nhận diện được giftcode";
            }
            else if(resultCode == (int)ResponseData.CODE.GIFTCODE_USED)
            {
                message = "Giftcode đã được sử dụng";
            }
            else
            {
                message = "Đã có lỗi xảy ra. Mã lỗi (" + resultCode.ToString() + ")";
            }
            UIHelper.Toast(message);
        }
        OnClose();
    }

    /// <summary>
    /// Empties the input so the next code starts from a blank field.
    /// </summary>
    public void OnClear()
    {
        giftCode.text = string.Empty;
    }
}
