using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A short message that shows for a few seconds, then removes itself; its type picks the text colour.
/// </summary>
public class SystemToast : MonoBehaviour
{
    public Text content;
    public float showTime = 2.5f;

    public void SetData(string text)
    {
        content.text = text;
        Destroy(gameObject, showTime);
    }

    public void SetType(ToastType type)
    {
        switch (type)
        {
            case ToastType.RED:
                content.color = new Color32(255, 80, 80, 255);
                break;
            case ToastType.YELLOW:
                content.color = new Color32(255, 210, 0, 255);
                break;
            case ToastType.GREEN:
                content.color = new Color32(80, 220, 80, 255);
                break;
            default:
                content.color = Color.white;
                break;
        }
    }
}
