/*
 * Opens the configured url in a browser as soon as the element is pressed, reacting on pointer
 * down rather than on a full click.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.EventSystems;

public class melderia_button_web : MonoBehaviour, IPointerDownHandler
{
    [DllImport("__Internal")]
    private static extern void openWindow(string url);

    public string url;

    public void OnPointerDown(PointerEventData eventData)
    {
        OpenInNewTab();
    }

    public void OpenInNewTab()
    {
        Debug.Log(url);
        // A null or empty url only logs and opens nothing.
        if (!String.IsNullOrEmpty(url))
        {
            Application.OpenURL(url);
        }
        else
        {
            Debug.Log("url null");
        }
    }
}
