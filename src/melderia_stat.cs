/*
 * Holds references to a game's stat row: icons, name, win, lose and level texts, plus a level
 * number.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class melderia_stat : MonoBehaviour
{
    public Image gameIcon;
    public Image statIcon1;
    public Image statIcon2;
    public Image statIcon3;
    public Text gameName;
    public Text winCount;
    public Text loseCount;
    public Text levelCount;
    public int level;
}
