using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The speech bubble over a seat: shows a message for a few seconds, then hides.
/// </summary>
public class MessageToast : MonoBehaviour
{
    public Text content;
    public float showTime = 3f;

    public void SetData(string text)
    {
        content.text = text;
        gameObject.SetActive(true);
        DOTween.Kill(this);
        DOVirtual.DelayedCall(showTime, () => gameObject.SetActive(false)).SetId(this);
    }
}
