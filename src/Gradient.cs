using UnityEngine;

/// <summary>
/// Shades a Text from its top colour down to bottomVertex.
/// </summary>
public class Gradient : MonoBehaviour
{
    public Color bottomVertex = Color.white;
}
