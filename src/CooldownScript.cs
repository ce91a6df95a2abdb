/*
 * Animates leftImage's fill from full to empty over 30 seconds, once, starting in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CooldownScript : MonoBehaviour
{
    public Image leftImage;

    void Start()
    {
        DOVirtual.Float(1, 0, 30, (float x)=>{
            leftImage.fillAmount = x;
        });
    }

    void Update ()
    {
        
    }
}
