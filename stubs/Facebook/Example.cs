// Stand-in for the Facebook SDK's sample scaffolding (Facebook.Unity.Example: LogView, ConsoleBase,
// MenuBase): each menu shows its buttons, its status and its last response as UI objects the host can
// click and read, in place of the sample's immediate-mode GUI.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Facebook.Unity.Example
{
    public static class LogView
    {
        public static readonly List<string> Lines = new List<string>();

        public static void AddLog(string log)
        {
            Lines.Add(log);
            Console.Out.WriteLine(log);
        }
    }

    /// <summary>
    /// Button(label) makes, the first time, a child object named after the label with a Button and a
    /// "Text" child showing the label, and returns true once after each click. Children "Status" and
    /// "LastResponse" show those two strings.
    /// </summary>
    public class ConsoleBase : MonoBehaviour
    {
        sealed class MenuButton
        {
            public GameObject gameObject;
            public bool clicked;
            public bool shown;
        }

        readonly Dictionary<string, MenuButton> buttons = new Dictionary<string, MenuButton>();
        string status = string.Empty;
        string lastResponse = string.Empty;
        Text statusText;
        Text lastResponseText;

        public string Status
        {
            get { return status; }
            set
            {
                status = value;
                ShowTexts();
            }
        }

        public string LastResponse
        {
            get { return lastResponse; }
            set
            {
                lastResponse = value;
                ShowTexts();
            }
        }

        protected bool Button(string label)
        {
            MenuButton button;
            if (!buttons.TryGetValue(label, out button))
            {
                button = new MenuButton();
                button.gameObject = Child(label);
                UnityEngine.UI.Button component = button.gameObject.AddComponent<UnityEngine.UI.Button>();
                MenuButton captured = button;
                component.onClick.AddListener(() => captured.clicked = true);
                Child("Text", button.gameObject.transform).AddComponent<Text>().text = label;
                buttons[label] = button;
            }
            button.shown = true;
            if (!button.gameObject.activeSelf) button.gameObject.SetActive(true);
            bool clicked = button.clicked;
            button.clicked = false;
            return clicked;
        }

        internal void BeginGui()
        {
            foreach (MenuButton button in buttons.Values) button.shown = false;
        }

        internal void EndGui()
        {
            foreach (MenuButton button in buttons.Values)
                if (!button.shown && button.gameObject != null && button.gameObject.activeSelf) button.gameObject.SetActive(false);
            ShowTexts();
        }

        void ShowTexts()
        {
            if (transform == null) return;
            if (statusText == null) statusText = Child("Status").AddComponent<Text>();
            if (lastResponseText == null) lastResponseText = Child("LastResponse").AddComponent<Text>();
            statusText.text = status ?? string.Empty;
            lastResponseText.text = lastResponse ?? string.Empty;
        }

        GameObject Child(string name, Transform parent = null)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent ?? transform, false);
            return child;
        }
    }

    public abstract class MenuBase : ConsoleBase
    {
        protected abstract void GetGui();

        protected virtual void Update()
        {
            BeginGui();
            try
            {
                GetGui();
            }
            finally
            {
                EndGui();
            }
        }

        /// <summary>
        /// Shows the result as an error, a cancel, a success with its raw text, or an empty response,
        /// and adds it to the LogView.
        /// </summary>
        protected void HandleResult(IResult result)
        {
            if (result == null)
            {
                LastResponse = "Null Response\n";
                LogView.AddLog(LastResponse);
                return;
            }
            if (!string.IsNullOrEmpty(result.Error))
            {
                Status = "Error - Check log for details";
                LastResponse = "Error Response:\n" + result.Error;
            }
            else if (result.Cancelled)
            {
                Status = "Cancelled - Check log for details";
                LastResponse = "Cancelled Response:\n" + result.RawResult;
            }
            else if (!string.IsNullOrEmpty(result.RawResult))
            {
                Status = "Success - Check log for details";
                LastResponse = "Success Response:\n" + result.RawResult;
            }
            else
            {
                LastResponse = "Empty Response\n";
            }
            LogView.AddLog(result.ToString());
        }
    }
}
