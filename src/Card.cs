using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One card on a table: its data, its face sprite and whether the player has picked it (a tap on a card in
/// the local hand picks it or puts it back).
/// </summary>
public class Card : MonoBehaviour, IPointerDownHandler
{
    public Image image;
    public CardData cardData;
    public int userId;
    public bool isSelected;
    public float selectedOffset = 30f;

    public void SetData(CardData data)
    {
        cardData = data;
        Sprite face;
        if (data != null && ImageSheet.instance != null && ImageSheet.instance.cardDics.TryGetValue(data.ToString(), out face))
        {
            image.sprite = face;
        }
    }

    public void SetSelected(bool selected)
    {
        isSelected = selected;
        Vector3 position = transform.localPosition;
        position.y = selected ? selectedOffset : 0f;
        transform.localPosition = position;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (GameUIController.Instance != null && GameUIController.Instance.gameManager != null
            && GameUIController.Instance.gameManager.cardsOnHand.ContainsValue(this))
        {
            SetSelected(!isSelected);
        }
    }
}
