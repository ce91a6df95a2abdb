/*
 * Holds four text labels for one history row: display name, time, bet and win.
 */
using UnityEngine;
using UnityEngine.UI;

//huhistory
public class Control_HuHistory : MonoBehaviour {
	public Text Label_DisplayName;
	public Text Label_Time;
	public Text Label_Bet;
	public Text Label_Win;
}
