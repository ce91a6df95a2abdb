/*
 * Records where a drag begins and, when it ends, measures how far the pointer moved in screen
 * pixels and compares that with maxDistance.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class melderia_scrollview : MonoBehaviour, IEventSystemHandler, IBeginDragHandler, IEndDragHandler
{
    public GameObject itemPrefab;
    public Vector3 startPos;
    public float maxDistance = 10f;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnBeginDrag(PointerEventData data)
    {
        startPos = data.position;
    }

    public void OnEndDrag(PointerEventData data)
    {
        // startPos is converted back to a Vector2 here, so only x and y count toward the distance.
        float distance = Vector2.Distance(startPos, data.position);
        if (distance < maxDistance)
        {
        }
    }
}
