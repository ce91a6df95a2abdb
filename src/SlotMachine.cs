using System.Collections.Generic;
using UnityEngine;

public class SlotMachine : MonoBehaviour
{
    public void Spin(List<int[]> faces)
    {
    }

    public void ShowLine(List<int> matched, float delay)
    {
    }
}
