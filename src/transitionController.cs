/*
 * OnTransitionDone invokes the assigned OnTransitionDoneAction and does nothing when none is set;
 * Start and Update are empty.
 */
using UnityEngine;
using System;

public class transitionController : MonoBehaviour
{
    public Action OnTransitionDoneAction;

    void Start()
    {

    }

    void Update()
    {

    }

    public void OnTransitionDone()
    {
        if (OnTransitionDoneAction != null)
            OnTransitionDoneAction();
    }
}
