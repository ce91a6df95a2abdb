using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One card on a table: its data, its face sprite and whether the player has picked it.
/// </summary>
public class Card : MonoBehaviour
{
    public Image image;
    public CardData cardData;
    public int userId;
    public bool isSelected;

    public void SetData(CardData data)
    {
        cardData = data;
        Sprite face;
        if (data != null && ImageSheet.instance != null && ImageSheet.instance.cardDics.TryGetValue(data.ToString(), out face))
        {
            image.sprite = face;
        }
    }
}
