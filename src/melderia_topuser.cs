/*
 * Holds the UI references for one row of a top-user list; on Start it rebuilds the achievement
 * array from the three separately assigned buttons, replacing any array set in the Inspector.
 */
using UnityEngine;
using UnityEngine.UI;


public class melderia_topuser : MonoBehaviour {

    public GameObject cellTopUser;
    public GameObject tagOnline;
    public GameObject levelBar;
    public GameObject gameGroup;
    public Button[] achievement;
    public _PlayerScript avatar;
    public Image position;
    public Button achi1, achi2, achi3;
    public Text displayName, level, currentText, gold, tPosition;

	// Use this for initialization
	void Start () {

        achievement = new[] { achi1, achi2, achi3 };
	}
	
	// Update is called once per frame
	void Update () {
	}
}
