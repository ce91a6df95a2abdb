/*
 * Colors a text label with the global main text color when it starts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class melderia_label : MonoBehaviour
{
    public Text text;

    void Start()
    {
        SetTextColor(Global._G.mainTextColor);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetTextColor(double[] _colors)
    {
        // The first three entries are used as red, green and blue; alpha stays at 1.
        text.color = new Color((float)_colors[0], (float)_colors[1], (float)_colors[2]);
    }

}
