/*
 * Holds the Inspector-assigned name, money and avatar references for one player row.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class _PlayerInListData : MonoBehaviour
{
    public Text NameTxt;
    public Text MoneyTxt;
    public Image AvatarImage;
}
