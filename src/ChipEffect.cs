using DG.Tweening;
using UnityEngine;

/// <summary>
/// A coin that flies to a point (within offsetRange of it) and is then recycled.
/// </summary>
public class ChipEffect : MonoBehaviour
{
    public float flyTime = 0.6f;

    public void Run(Vector3 target, float offsetRange)
    {
        Vector3 offset = new Vector3(Random.Range(-offsetRange, offsetRange), Random.Range(-offsetRange, offsetRange), 0);
        transform.DOMove(target + offset, flyTime).SetDelay(Random.Range(0f, 0.3f)).OnComplete(() => gameObject.Recycle());
    }
}
