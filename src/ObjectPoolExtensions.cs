/*
 * Uses two shared dictionaries. One holds the inactive copies waiting for each prefab; the other
 * maps each active copy back to the prefab it came from, so Recycle can find the right list.
 * CreatePool is optional, because Spawn instantiates whenever no list or no live copy exists.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools copies of a prefab: Spawn reuses a recycled copy or makes a new one, Recycle puts a copy back
/// (and destroys an object that no pool made).
/// </summary>
public static class ObjectPoolExtensions
{
    private static readonly Dictionary<GameObject, List<GameObject>> pooled = new Dictionary<GameObject, List<GameObject>>();

    private static readonly Dictionary<GameObject, GameObject> spawned = new Dictionary<GameObject, GameObject>();

    public static void CreatePool(this GameObject prefab, int initialPoolSize)
    {
        if (!pooled.ContainsKey(prefab))
        {
            pooled[prefab] = new List<GameObject>();
        }
        List<GameObject> list = pooled[prefab];
        // Copies destroyed elsewhere compare equal to null in Unity and are dropped before
        // counting. For example, a size of 5 with 2 of 5 copies destroyed creates 2 new ones.
        list.RemoveAll(o => o == null);
        while (list.Count < initialPoolSize)
        {
            GameObject copy = Object.Instantiate(prefab);
            copy.SetActive(false);
            list.Add(copy);
        }
    }

    public static GameObject Spawn(this GameObject prefab)
    {
        GameObject copy = null;
        List<GameObject> list;
        if (pooled.TryGetValue(prefab, out list))
        {
            list.RemoveAll(o => o == null);
            if (list.Count > 0)
            {
                // Copies are taken from the end of the list, so the most recently recycled copy is
                // reused first.
                copy = list[list.Count - 1];
                list.RemoveAt(list.Count - 1);
            }
        }
        if (copy == null)
        {
            copy = Object.Instantiate(prefab);
        }
        // Fresh instantiations are recorded too, so every copy Spawn returns can be recycled.
        spawned[copy] = prefab;
        copy.SetActive(true);
        return copy;
    }

    public static void Recycle(this GameObject obj)
    {
        GameObject prefab;
        if (obj == null)
        {
            return;
        }
        // An object with no spawn record is destroyed rather than pooled.
        if (!spawned.TryGetValue(obj, out prefab))
        {
            Object.Destroy(obj);
            return;
        }
        spawned.Remove(obj);
        obj.SetActive(false);
        // The pool list is created on demand, so CreatePool does not have to be called first.
        if (!pooled.ContainsKey(prefab))
        {
            pooled[prefab] = new List<GameObject>();
        }
        pooled[prefab].Add(obj);
    }
}
