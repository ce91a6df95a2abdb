/*
 * Runs a scrolling headline ticker. Update starts it once, when the global headline list first has
 * entries. Each pass clones the text, fills it from the priority list or else from a random
 * headline, and tweens it left. When the tween ends, the clone is destroyed and the next pass
 * starts.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class melderia_headline : MonoBehaviour
{

    public GameObject headline;
    public GameObject headlineBorder;
    private bool firstHeadline = true;
    public List<SystemMessage> data;
    public float totalScaleX;

    void Update()
    {
        if (Global._G.systemHeadline != null && Global._G.systemHeadline.Count >= 1 && firstHeadline)
        {
            data = Global._G.systemHeadline;
            headlineHandle();
            firstHeadline = false;
        }
    }

    void headlineHandle()
    {
        // When under review or when location is not "VN", the ticker and its border are hidden and
        // the loop ends.
        if (Global._G.underReview || Global._G.location !="VN")
        {
            headline.SetActive(false);
            headlineBorder.SetActive(false);
            return;
        }
        headline.SetActive(true);
        headlineBorder.SetActive(true);
        Text headlineText = headline.GetComponentInChildren<Text>();
        Text temp = Instantiate(headlineText);
        if (Global._G.piorityHeadline != null && Global._G.piorityHeadline.Count >= 1)
        {
            temp.text = Global._G.piorityHeadline[0].content;
            // Priority headlines are used up: each one is shown once and then removed from the
            // global list.
            Global._G.piorityHeadline.RemoveAt(0);
        }
        else
        {
            int rand = UnityEngine.Random.Range(0, data.Count);
            temp.text = data[rand].content;
        }

        temp.gameObject.transform.SetParent(headline.transform, false);
        Vector3 textPos = temp.transform.position;
        RectTransform tmpText = temp.GetComponent<RectTransform>();
        RectTransform tmpHeadline = headline.GetComponent<RectTransform>();
        float baseWidth = 700 * totalScaleX;
        float tempWidth = temp.preferredWidth * totalScaleX;
        // The tween lasts the text length divided by six, so a 60-character headline scrolls for
        // 10 seconds.
        tmpText.DOMove(new Vector3(headline.transform.position.x - (baseWidth/2) - tempWidth, textPos.y, textPos.z), temp.text.Length / 6f).SetEase(Ease.Linear).OnComplete(() =>
        {
            Destroy(temp.gameObject);
            headlineHandle();
        });
    }
}
