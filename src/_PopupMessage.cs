/*
 * Controls a modal popup with a title, detail text and up to two buttons. Show writes the texts,
 * sets the button labels, attaches listeners that call Hide with the caller's actions, and fires
 * the Animator "Show" trigger. Hide fires "Hide" and then uses a DOTween delayed call, tagged with
 * this component as its id, to deactivate after 0.5 seconds. It then runs the action and, by
 * default, destroys the popup. The static curDetail holds the detail of the popup shown last and
 * is cleared on Hide.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class _PopupMessage : MonoBehaviour
{
    /// <summary>
    /// It is static, so all popups share one value. The last Show or Hide to run sets it.
    /// </summary>
    public static string curDetail;

    public GameObject fade;

    public Text txtTitle;
    public Text txtDetail;

    public Text Btn_1_Content;
    public Text Btn_2_Content;
    public Button Btn_1;
    public Button Btn_2;
    private Animator popUpAnimator;

    private void Awake()
    {
        if (popUpAnimator == null)
        {
            popUpAnimator = GetComponent<Animator>();
        }

        // The popup starts hidden until Show is called.
        gameObject.SetActive(false);
    }

    public void Show(string title, string detail = "", string button_1 = "", Action action_1 = null, string button_2 = "", Action action_2 = null)
    {
        curDetail = detail;

        gameObject.SetActive(true);
        txtTitle.text = title.ToUpper();

        if (txtDetail != null)
        {
            txtDetail.text = detail;
        }

        if (Btn_1 != null)
        {
            if (string.IsNullOrEmpty(button_1))
            {
                // An empty or null label falls back to this default text.
                Btn_1_Content.text = "ĐỒNG Ý";
            }
            else
            {
                Btn_1_Content.text = button_1.ToUpper();
            }

            // A click closes with destroy set to true, then runs action_1 after the delay.
            Btn_1.onClick.AddListener(() => Hide(action_1));
        }

        if (Btn_2 != null)
        {
            if (string.IsNullOrEmpty(button_2))
            {
                // With no label for the second button, the popup shows a single button.
                Btn_2.gameObject.SetActive(false);
            }
            else
            {
                Btn_2_Content.text = button_2.ToUpper();
            }

            Btn_2.onClick.AddListener(() => Hide(action_2));
        }

        if (popUpAnimator == null)
        {
            popUpAnimator = GetComponent<Animator>();
        }

        if (popUpAnimator != null)
        {
            popUpAnimator.SetTrigger("Show");
        }
    }

    public void Hide(Action action, bool destroy = true)
    {
        curDetail = string.Empty;

        if (popUpAnimator != null)
        {
            popUpAnimator.SetTrigger("Hide");
        }

        // This cancels any pending delayed call tagged with this component. Calling Hide twice
        // within 0.5 seconds leaves only the later callback to run.
        DOTween.Kill(this);
        DOVirtual.DelayedCall(0.5f, () =>
        {
            gameObject.SetActive(false);

            if (action != null)
            {
                action();
            }

            if (destroy)
            {
                Destroy(gameObject);
            }
        }).SetId(this);
    }

    /// <summary>
    /// This overload takes no arguments, which suits UI events. It hides the popup without
    /// destroying it and runs no action.
    /// </summary>
    public void Hide()
    {
        Hide(null, false);
    }
}
