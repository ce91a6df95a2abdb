/*
 * Holds references to one cash-out row's gold text, name text, button and reward image.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class melderia_cashout : MonoBehaviour
{
    public Text gold;
    public Text displayName;
    public Button btn;
	public Image reward;
}
