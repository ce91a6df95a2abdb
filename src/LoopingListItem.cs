/*
 * Declares an empty MonoBehaviour with no fields or behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoopingListItem : MonoBehaviour {

}
