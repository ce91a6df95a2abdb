/*
 * Shows the player's friend list in a popup, with a detail panel for the chosen friend and buttons
 * to delete or message that friend. Awake registers network callbacks and then requests the list.
 * Each reply is queued onto ExecuteOnMainThread and run from Update, so all UI work happens on
 * Unity's main thread. onGetFriendsDone rebuilds one button per friend into cells.
 * currentSelected, set by that rebuild and by cell clicks, picks the friend that OnDeleteFriend
 * and OnSendMess act on, and a successful delete requests the list again, which rebuilds it.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System;

public class popup_friend : MonoBehaviour
{
    public PopUpBehaviourScript pm;
    public GameObject listFriendGroup;
    public GameObject infoGroup;
    public GameObject scrollViewFriend;
    public GameObject male;
    public GameObject female;
    public melderia_sendMess popupSendMess;
    public Button friendCell;
    public Button btnDeleteFriend;
    public Button btnSendMess;
    public Text alert;
    public Text displayName;
    public Text assertGold;
    public Text assertChip;
    public Text status;
    /// <summary>
    /// One button per friend, in the sorted order onGetFriendsDone builds. It is null until the
    /// first non-empty reply and is reset to null when a rebuild clears the old cells.
    /// </summary>
    private Button[] cells;
    private int friendSelected;
    /// <summary>
    /// Index into cells of the friend shown in the detail panel; OnDeleteFriend and OnSendMess read
    /// it.
    /// </summary>
    private int currentSelected;

    /// <summary>
    /// Static, so every popup_friend instance shares one queue; the client callbacks add to it and
    /// Update empties it each frame.
    /// </summary>
    public static readonly Queue<Action> ExecuteOnMainThread = new Queue<Action>();

    void Awake()
    {
        // Callbacks are set before the request goes out, so the reply already has a handler to
        // land in.
        this.addListener();
        TemplateWarpRequestBuilder.getFriends();
        btnDeleteFriend.onClick.AddListener(() => { OnDeleteFriend(); });
        btnSendMess.onClick.AddListener(() => { OnSendMess(); });
    }

    void Update()
    {
        // Runs every queued action in arrival order, including any action queued by another action
        // during this same loop.
        while (ExecuteOnMainThread.Count > 0)
        {
            ExecuteOnMainThread.Dequeue().Invoke();
        }

    }

    private void addListener()
    {
        // Assignment replaces whatever handler the shared client held for this event, so only the
        // most recent registration receives these replies.
        TemplateWarpClient._wc.onGetFriendsDone = (status, data) =>
        {
            ExecuteOnMainThread.Enqueue(() =>
            {
                this.onGetFriendsDone(status, data);
            });
        };

        TemplateWarpClient._wc.onDeleteFriendDone = (status) =>
        {
            ExecuteOnMainThread.Enqueue(() =>
            {
                this.onDeleteFriendDone(status);
            });
        };
    }

    /// <summary>
    /// Old cells are destroyed and the scroll content is reset to a fixed size before new cells are
    /// made, so a rebuild never stacks on the previous list.
    /// </summary>
    private void onGetFriendsDone(int resultCode, RootFriend data)
    {
        List<UserData> friends = new List<UserData>();
        if (data != null && data.friends != null)
        {
            friends = data.friends;
        }

        if (cells != null && cells.Length > 0)
        {
            if (data != null)
            {
                friends = data.friends;
            }
            RectTransform friendResize = scrollViewFriend.GetComponent(typeof(RectTransform)) as RectTransform;
            friendResize.sizeDelta = new Vector2(492f, 128f);
            foreach (Transform child in scrollViewFriend.transform)
            {
                GameObject.Destroy(child.gameObject);
            }
            cells = null;
        }

        if (friends == null || friends.Count < 1)
        {
            alert.text = "Chưa có bạn bè";
            infoGroup.SetActive(false);
        }
        else
        {
            infoGroup.SetActive(true);
            alert.text = string.Empty;
            listFriendGroup.SetActive(true);
            cells = new Button[friends.Count];
            RectTransform friendResize = scrollViewFriend.GetComponent(typeof(RectTransform)) as RectTransform;
            // The height becomes the current height times the friend count; after the reset above
            // it is 128, so 3 friends give 384.
            friendResize.sizeDelta = new Vector2(492f, friendResize.sizeDelta.y * friends.Count);
            // Sorting by display name before the loop makes each cells index match alphabetical
            // order, which the click handlers and currentSelected rely on.
            friends.Sort((UserData x, UserData y) => x.displayName.CompareTo(y.displayName));
            for (int i = 0; i < friends.Count; i++)
            {
                cells[i] = Instantiate(friendCell); ;
                cells[i].GetComponent<melderia_friend>().SetName(friends[i].displayName);
                cells[i].GetComponent<melderia_friend>().SetStatus(friends[i].online.ToString().ToLower());
                cells[i].GetComponent<melderia_friend>().avatar.sprite = ImageSheet.instance.avaDics[friends[i].avatar];
                cells[i].GetComponent<melderia_friend>().gold = Ultility.FormatNumber(friends[i].gold);
                cells[i].GetComponent<melderia_friend>().chip = Ultility.FormatNumber(friends[i].koin);
                cells[i].GetComponent<melderia_friend>().id = friends[i].id;
                cells[i].GetComponent<melderia_friend>().gender = friends[i].gender;
                if (friends[i].online == true)
                {
                    cells[i].GetComponent<melderia_friend>().status = "Trên mạng";
                }
                else
                {
                    cells[i].GetComponent<melderia_friend>().status = "Rời mạng";
                }
                // The loop variable is copied so each click handler keeps its own index instead of
                // the final value of i.
                int index = i;
                cells[i].onClick.AddListener(() => { OnCellHandle(index); });
                cells[i].onClick.AddListener(() => { OnCellHandle(index); });
                cells[i].transform.SetParent(scrollViewFriend.transform, false);
            }

            // A fresh list always starts with the first friend selected and shown in the detail
            // panel.
            cells[0].GetComponent<melderia_friend>().SetSelected(true);
            currentSelected = 0;
            displayName.text = cells[0].GetComponent<melderia_friend>().displayName.text;
            assertGold.text = cells[0].GetComponent<melderia_friend>().gold;
            assertChip.text = cells[0].GetComponent<melderia_friend>().chip;
            status.text = cells[0].GetComponent<melderia_friend>().status;
            // Gender 1 shows the male icon; any other value shows the female icon.
            if (cells[0].GetComponent<melderia_friend>().gender == 1)
            {
                male.SetActive(true);
                female.SetActive(false);
            }
            else
            {
                male.SetActive(false);
                female.SetActive(true);
            }

        }

    }

    /// <summary>
    /// On success the list is requested again, and that reply rebuilds the cells without the
    /// removed friend; a toast is shown either way.
    /// </summary>
    private void onDeleteFriendDone(int resultCode)
    {
        string message = string.Empty;
        if (resultCode == (int)ResultCode.SUCCESS)
        {
            message = "Đã xóa bạn thành công";
            TemplateWarpRequestBuilder.getFriends();
        }
        else
        {
            message = "Xóa bạn thất bại, vui lòng thử lại";
        }
        UIHelper.Toast(message);
    }

    /// <summary>
    /// Highlights only the clicked cell, then copies that cell's stored name, gold, chip, status
    /// and gender into the detail panel, the same way the first cell is shown after a rebuild.
    /// </summary>
    private void OnCellHandle(int index)
    {
        if (cells != null && cells.Length > 0)
        {
            for (int i = 0; i < cells.Length; i++)
            {
                if (i == index)
                {
                    cells[i].GetComponent<melderia_friend>().SetSelected(true);
                }
                else
                {
                    cells[i].GetComponent<melderia_friend>().SetSelected(false);
                }
            }
        }


        currentSelected = index;
        displayName.text = cells[index].GetComponent<melderia_friend>().displayName.text;
        assertGold.text = cells[index].GetComponent<melderia_friend>().gold;
        assertChip.text = cells[index].GetComponent<melderia_friend>().chip;
        status.text = cells[index].GetComponent<melderia_friend>().status;
        if (cells[index].GetComponent<melderia_friend>().gender == 1)
        {
            male.SetActive(true);
            female.SetActive(false);
        }
        else
        {
            male.SetActive(false);
            female.SetActive(true);
        }
    }

    private void OnDeleteFriend()
    {
        // The id is read now, so the confirm action deletes this friend even if the selection
        // changes while the popup is open.
        string name = cells[currentSelected].GetComponent<melderia_friend>().displayName.text;
        var delId = cells[currentSelected].GetComponent<melderia_friend>().id;
        // Only the confirm button sends the delete; the cancel button gets a null action.
        UIHelper.ShowPopup("Xóa bạn bè", "Xác nhận muốn xóa " + name + " khỏi danh sách bạn bè?", "Hủy bỏ", null, "Xóa", () => { OnConfirmDeleteFriend(delId); });
    }

    private void OnConfirmDeleteFriend(int id)
    {
        var fParams = new friendRequest();
        fParams.friendId = id;
        TemplateWarpRequestBuilder.deleteFriend(fParams);
    }

    private void OnSendMess()
    {
        // Points the send-message popup at the selected friend and clears its previous input
        // before showing it.
        popupSendMess.id = cells[currentSelected].GetComponent<melderia_friend>().id;
        popupSendMess.OnClear();
        popupSendMess.pm.Show("Gửi tin nhắn", string.Empty, string.Empty, null, string.Empty, null);
    }

    public void OnShow()
    {
        pm.Show();
        pm.SetCellSize(1);
    }
}
