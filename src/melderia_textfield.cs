using UnityEngine;
using UnityEngine.UI;

public class melderia_textfield : MonoBehaviour {

    public Text text;
	// Use this for initialization
	void Start () {
        // White; the components are read as 0 to 1 floats, not 0 to 255.
        double[] _cols = new double[] { 1, 1, 1 };
        SetTextColor(_cols);
        text.fontSize = Global._G.normalFontSize;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void SetTextColor(double[] _colors)
    {
        // Only three entries are read, so alpha is always 1.
        text.color = new Color((float)_colors[0], (float)_colors[1], (float)_colors[2]);
    }

}
