using UnityEngine;

public class popup_cashout : MonoBehaviour
{
    public void OnShow()
    {
    }
}
