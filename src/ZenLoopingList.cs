using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// A column of items that scrolls through spun results; subclasses make the items and the spin.
    /// </summary>
    public class ZenLoopingList : MonoBehaviour
    {
        public GameObject itemPrefab;
        public GameObject resultPanel;
        protected List<GameObject> allItems = new List<GameObject>();
        protected RectTransform rect;
        protected Vector2 cellSize;

        public virtual void Start()
        {
            rect = GetComponent<RectTransform>();
            cellSize = GetComponent<GridLayoutGroup>().cellSize;
        }

        public virtual IEnumerator DoSpin(float time, int[] results)
        {
            yield break;
        }
    }
}
