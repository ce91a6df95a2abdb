using UnityEngine;

public class MiniPoker : MonoBehaviour
{
    public bool isShow;

    public void Show()
    {
    }

    public void Hide()
    {
    }

    public void SetJackpot(int jackpot)
    {
    }

    public void StartMatch(Mini_RootData data)
    {
    }
}
