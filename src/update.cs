/*
 * Shows an edit form for the player's display name, mobile and passport number and gender, filled
 * from Global._G.user, and sends the edits through TemplateWarpRequestBuilder.updateUserInfo. The
 * reply comes through the onUpdateUserInfoDone callback on the shared TemplateWarpClient._wc,
 * which only puts work on a static queue. Update empties that queue, so the toast and popup work
 * runs inside Unity's frame loop. A successful reply also asks for the user info again, so
 * whichever get-info handler is registered refreshes Global._G.user.
 */
using System;
using System.Collections.Generic;
using MsgPack;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class update : MonoBehaviour {

    //update
    public Button btnClose, btnUpdate;

    public InputField textAccount, textMobile, textPassport;

    public ToggleGroup gender;

    public GameObject EmptyGO;

    public _PopupMessage pm;

    private InputField currentSelect;

    private List<InputField> listInput;
    /// <summary>
    /// Registers the reply callback and the button handlers, then fills the form. Global._G.user
    /// must already be loaded at this point, since displayInfo reads it without null checks.
    /// </summary>
    void Awake() {
        addListener();
        btnClose.onClick.AddListener(() => OnClose());
        btnUpdate.onClick.AddListener(() => OnSend());

        displayInfo();
        listInput = new List<InputField>();
        listInput.Add(textAccount);
        listInput.Add(textMobile);
        listInput.Add(textPassport);

    }


    //hook event
    public static readonly Queue<Action> ExecuteOnMainThread = new Queue<Action>();
    // Update is called once per frame
    void Update() {
        // Runs every queued action, including any that are added while the loop runs, before the
        // frame goes on.
        while (ExecuteOnMainThread.Count > 0) {
            ExecuteOnMainThread.Dequeue().Invoke();
        }
    }

    void addListener() {
        // Plain assignment replaces any earlier handler on the shared client, so only the latest
        // instance to wake receives update replies.
        TemplateWarpClient._wc.onUpdateUserInfoDone = (int status) => ExecuteOnMainThread.Enqueue(() => onUpdateUserInfoDone(status));
    }

    void removeListener() {
        TemplateWarpClient._wc.onUpdateUserInfoDone = null;
    }
    /// <summary>
    /// Success means the code is 0. Either way the player sees a toast and the popup closes; only
    /// on success is the profile fetched again.
    /// </summary>
    void onUpdateUserInfoDone(int resultCode) {
        string res = string.Empty;
        if (resultCode == (int)ResultCode.SUCCESS) {
            res = "Thay đổi thông tin cá nhân thành công";
            TemplateWarpRequestBuilder.getUserInfo(new userRequest { userId = Global._G.user.id });
        } else {
            res = "Thay đổi thông tin cá nhân thất bại, vui lòng thử lại";
        }
        UIHelper.Toast(res, (int)ToastType.BLACK);
        OnClose();
    }


    //dong trang
    void OnClose() {
        pm.Hide(null, false);
    }
    #region UPDATE
    public void displayInfo() {
        textAccount.text = Global._G.user.displayName;
        textMobile.text = Global._G.user.mobile;
        textPassport.text = Global._G.user.passport.ToString();
        Toggle[] listToggle = gender.GetComponentsInChildren<Toggle>();
        // A gender of 1 turns on the first toggle and any other value turns on the second, so the
        // group needs at least two Toggle children in hierarchy order.
        if (Global._G.user.gender == 1) { //nam
            listToggle[0].isOn = true;
        } else {
            listToggle[1].isOn = true; //nu
        }
    }

    /// <summary>
    /// The checks run in order and only the first failure shows a toast. For example, a
    /// three-letter name with every field filled fails the length check, and a passport of "12a" or
    /// one above int.MaxValue fails TryParse.
    /// </summary>
    void OnSend() {
        if (textAccount.text == string.Empty || textMobile.text == string.Empty || textPassport.text == string.Empty) {
            UIHelper.Toast("Bạn cần nhập đầy đủ thông tin", (int)ToastType.BLACK);
        }
        else if ((textAccount.text.Length < 4) || (textAccount.text.Length > 25)) {
            UIHelper.Toast("Tên hiển thị phải từ 4 đến 25 ký tự", (int)ToastType.BLACK);
        } else if (!int.TryParse(textPassport.text, out int passport)) {
            UIHelper.Toast("Số CMND không hợp lệ", (int)ToastType.BLACK);
        } else {
            updateinfoRequest item = new updateinfoRequest();
            item.name = textAccount.text;
            item.email = "player@mail.example";
            item.address = "Unknown";
            item.mobile = textMobile.text;
            item.passport = passport;
            Toggle[] listToggle = gender.GetComponentsInChildren<Toggle>();
            // Mirrors displayInfo: the first toggle sends 1 and anything else sends 2.
            if (listToggle[0].isOn) {
                item.gender = 1;
            } else {
                item.gender = 2;
            }
            TemplateWarpRequestBuilder.updateUserInfo(item);
        }
    }
    #endregion
}
