/*
 * Menu holder with a popup reference and an empty history handler.
 */
using UnityEngine;

public class TopMenuBehaviourScript : MonoBehaviour
{
    public GameObject popUp;

    public void Show_History()
    {

    }
}
