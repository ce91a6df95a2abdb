/*
 * Shows one past round as a row of images, half transparent when faded.
 */
using UnityEngine;
using UnityEngine.UI;

public class BaucuaHistoryItem : MonoBehaviour {
    public Image[] images;

    void Start () {        
	}

    public void SetData(bool isFade, Sprite[] sprites) {

        // sprites needs at least as many entries as images, matched by index.
        for(var i = 0; i < images.Length; i++) {
            images[i].sprite = sprites[i];
            var color = images[i].color;
            color.a = isFade ? 0.5f : 1;
            images[i].color = color;
        }         
    }
}
