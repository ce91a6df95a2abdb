/*
 * Holds a title's text, image and button, and passes the global main text color to SetTextColor on
 * Start.
 */
using UnityEngine;
using UnityEngine.UI;
                                public class melderia_title : MonoBehaviour {

	public Text text;
	public Image title;
	public Button btn;
	
	void Start () {
		SetTextColor(Global._G.mainTextColor);
	}
	
	void Update ()
	{
	
	}
	
	public void SetTextColor(double[] _colors)
	{
    }
}
