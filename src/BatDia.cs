using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The bowl: shakes while the dealer deals, counts the betting time down and opens on the result, whose
/// coins or dice are drawn with the sprites named spriteName + value.
/// </summary>
public class BatDia : MonoBehaviour
{
    public Animator anim;
    public GameObject bat;
    public Image[] vis;
    public Text timeTxt;
    public string spriteName;

    float time;

    void Update()
    {
        if (time > 0)
        {
            time -= Time.deltaTime;
            timeTxt.text = time > 0 ? Mathf.CeilToInt(time).ToString() : string.Empty;
        }
    }

    public void SetTime(int t)
    {
        time = t;
        timeTxt.text = t > 0 ? t.ToString() : string.Empty;
    }

    public void StartShake()
    {
        anim.SetBool("isShake", true);
    }

    public void StopShake()
    {
        anim.SetBool("isShake", false);
    }

    public void Open()
    {
        bat.SetActive(false);
        foreach (var item in vis)
        {
            item.gameObject.SetActive(true);
        }
    }

    public void Close()
    {
        bat.SetActive(true);
        foreach (var item in vis)
        {
            item.gameObject.SetActive(false);
        }
    }

    public void SetVis(List<int> vis)
    {
        for (int i = 0; i < this.vis.Length && i < vis.Count; i++)
        {
            this.vis[i].sprite = ImageSheet.instance.otherDics[spriteName + vis[i]];
        }
    }
}
