/*
 * Holds a chip button's toggle, image and label, and writes given text into the label.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChipButton : MonoBehaviour {
    public Toggle toggle;
    public Image image;
    public Text text;

    public void SetImage(Sprite sprite) {
        
    }

    public void SetText(string value) {
        text.text = value;
    }
}
