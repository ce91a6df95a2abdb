using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A popup with tabs: each tab toggle shows the content panel at the same index. Show opens it on a
/// tab, Hide closes it, SetCellSize shares the tab bar's width among the tabs shown.
/// </summary>
public class PopUpBehaviourScript : MonoBehaviour
{
    public List<Toggle> tabs = new List<Toggle>();
    public List<GameObject> contents = new List<GameObject>();
    public GridLayoutGroup tabBar;
    public float tabBarWidth = 800f;
    public int roomId;

    void Awake()
    {
        for (int i = 0; i < tabs.Count; i++)
        {
            int index = i;
            tabs[i].onValueChanged.AddListener((isOn) =>
            {
                if (isOn)
                {
                    ShowContent(index);
                }
            });
        }
    }

    private void ShowContent(int index)
    {
        for (int i = 0; i < contents.Count; i++)
        {
            contents[i].SetActive(i == index);
        }
    }

    public void Show(int index = 0)
    {
        gameObject.SetActive(true);
        CheckTabsIsOff(index);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Turns every tab off but the one at index, and shows that tab's content.
    /// </summary>
    public void CheckTabsIsOff(int index)
    {
        for (int i = 0; i < tabs.Count; i++)
        {
            tabs[i].isOn = i == index;
        }
        ShowContent(index);
    }

    public void SetCellSize(int count)
    {
        if (count > 0)
        {
            tabBar.cellSize = new Vector2(tabBarWidth / count, tabBar.cellSize.y);
        }
    }

    public void SetRoomId(int roomId)
    {
        this.roomId = roomId;
    }
}
