using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The running timeout of each pending request, keyed by the code's name.
/// </summary>
public class TimeOutHelper : Dictionary<string, Coroutine>
{
    public bool IsWorking(string key)
    {
        return ContainsKey(key);
    }

    public void Start(string key, Coroutine co)
    {
        this[key] = co;
    }
}
