using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A short effect (a big win, a jackpot, a special hand): its image and text show for a while, then it
/// removes itself.
/// </summary>
public class SpecialEffect : MonoBehaviour
{
    public Image image;
    public Text content;
    public float showTime = 2f;

    public void SetData(Sprite sprite, string content, Vector3 rotation)
    {
        if (sprite != null)
        {
            image.sprite = sprite;
        }
        this.content.text = content;
        transform.rotation = Quaternion.Euler(rotation);
        Destroy(gameObject, showTime);
    }
}
