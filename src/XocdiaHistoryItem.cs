/*
 * Shows one past round's result as a single image, half transparent when faded.
 */
using UnityEngine;
using UnityEngine.UI;

public class XocdiaHistoryItem : MonoBehaviour {
    public Image image;

    void Start () {		
	}

    public void SetData(Sprite sprite, bool isFade) {
        // A null sprite keeps the current one.
        if(sprite != null) {
            image.sprite = sprite;
        }

        var color = image.color;
        color.a = isFade ? 0.5f : 1;
        image.color = color;
    }
}
