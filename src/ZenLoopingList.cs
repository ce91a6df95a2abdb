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
            // The column starts with one item showing; a spin adds its results after it and keeps
            // the last one.
            var item = itemPrefab.Spawn();
            item.transform.SetParent(transform, false);
            allItems.Add(item);
        }

        public virtual IEnumerator DoSpin(float time, int[] results)
        {
            yield break;
        }
    }
}
