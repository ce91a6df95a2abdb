using System.Collections.Generic;
using UnityEngine;

public class BatDia : MonoBehaviour
{
    public void SetTime(int t)
    {
    }

    public void StartShake()
    {
    }

    public void StopShake()
    {
    }

    public void Open()
    {
    }

    public void Close()
    {
    }

    public void SetVis(List<int> vis)
    {
    }
}
