/*
 * Defines the base for game scene managers. Awake registers listeners through subclass hooks.
 * Start gives card games the room's user list and then asks the server for the current room's
 * info, logging an error if that request times out.
 */
using UnityEngine;
using System.Linq;

public abstract class GameManager : MonoBehaviour
{
    public bool isQuit = false;
    public void Awake()
    {
        AddListener();
    }

    //Add listener method
    public abstract void AddListener();

    //Remove listener method
    public abstract void RemoveListener();

    public virtual void Start()
    {
        // Only card games have their seats filled here, and only when the room has at least one
        // user.
        if (this is CardGameManager)
        {
            if (Global._G.currentRoom.users != null && Global._G.currentRoom.users.Any())
            {
                GameUIController.SetUsers(Global._G.currentRoom.users);
            }
        }


        BuildWarpHelper.GetRoomInfo(Global._G.currentRoom, () =>
        {
            Debug.LogError("GetRoomInfo is time out.");
        });
    }

    public virtual void Update()
    {

    }

    //Goto scene method
    public abstract void OnGotoScene(string sceneName);
}
