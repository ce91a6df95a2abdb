/*
 * Holds the Inspector-assigned text and image references for one chat row.
 */
using UnityEngine;
using UnityEngine.UI;

public class _ChatInListData : MonoBehaviour
{
    public Text NameTxt;
    public Text ChatTxt;
    public Text TimeTxt;
    public Image AvatarImage;
    public Image BackgroundImage;
}
