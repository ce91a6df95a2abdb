using UnityEngine;

public class popup_dailylogin : MonoBehaviour
{
    public void OnShow()
    {
    }
}
