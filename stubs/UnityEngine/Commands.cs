// Stand-in for a person's hands and eyes on Unity's screen: the host's and the tests' click, type and show.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static partial class PlayerLoop
    {
        /// <summary>
        /// The full path of an object from its root, names joined by '/'.
        /// </summary>
        public static string PathOf(GameObject go)
        {
            string path = go.name;
            for (Transform p = go.transform.parentTransform; p != null; p = p.parentTransform) path = p.gameObject.name + "/" + path;
            return path;
        }

        /// <summary>
        /// The topmost active object called name, or whose path ends with the given a/b/c path, that
        /// satisfies the filter; the last drawn (last root, last child) comes first. "NAME[i]" picks the
        /// i-th such object in the order show lists them.
        /// </summary>
        public static GameObject Find(string nameOrPath, Func<GameObject, bool> filter = null)
        {
            for (int i = roots.Count - 1; i >= 0; i--)
            {
                GameObject found = FindIn(roots[i], nameOrPath, filter);
                if (found != null) return found;
            }
            int open = nameOrPath.LastIndexOf('[');
            int index;
            if (open > 0 && nameOrPath.EndsWith("]") && int.TryParse(nameOrPath.Substring(open + 1, nameOrPath.Length - open - 2), out index))
            {
                string name = nameOrPath.Substring(0, open);
                return roots.ToList().SelectMany(Descendants)
                    .Where(g => g.activeInHierarchy && (name.Contains("/") ? ("/" + PathOf(g)).EndsWith("/" + name, StringComparison.Ordinal) : g.name == name) && (filter == null || filter(g)))
                    .ElementAtOrDefault(index);
            }
            return null;
        }

        static GameObject FindIn(GameObject go, string nameOrPath, Func<GameObject, bool> filter)
        {
            if (!go.activeInHierarchy) return null;
            for (int i = go.transform.children.Count - 1; i >= 0; i--)
            {
                GameObject found = FindIn(go.transform.children[i].gameObject, nameOrPath, filter);
                if (found != null) return found;
            }
            bool match = nameOrPath.Contains("/")
                ? ("/" + PathOf(go)).EndsWith("/" + nameOrPath, StringComparison.Ordinal)
                : go.name == nameOrPath;
            return match && (filter == null || filter(go)) ? go : null;
        }

        /// <summary>
        /// Presses the Button (or flips the Toggle, or sends OnPointerDown) of the named object.
        /// </summary>
        public static bool Click(string nameOrPath)
        {
            GameObject go = Find(nameOrPath, g => g.GetComponent<Selectable>() != null || g.GetComponent<IPointerDownHandler>() != null);
            if (go == null) return false;
            try
            {
                Button button = go.GetComponent<Button>();
                Toggle toggle = go.GetComponent<Toggle>();
                if (button != null && button.enabled && button.interactable) button.onClick.Invoke();
                if (toggle != null && toggle.enabled && toggle.interactable && !(toggle.isOn && toggle.group != null && !toggle.group.allowSwitchOff))
                    toggle.isOn = !toggle.isOn;
                foreach (IPointerDownHandler handler in go.components.OfType<IPointerDownHandler>().ToList())
                    handler.OnPointerDown(new PointerEventData());
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
            return true;
        }

        /// <summary>
        /// Sets the InputField's text (or the Slider's value) of the named object; for the next frame the
        /// field is focused and a key counts as pressed, as when a person types.
        /// </summary>
        public static bool TypeText(string nameOrPath, string text)
        {
            GameObject go = Find(nameOrPath, g => g.GetComponent<InputField>() != null || g.GetComponent<Slider>() != null);
            if (go == null) return false;
            try
            {
                InputField field = go.GetComponent<InputField>();
                if (field != null)
                {
                    Input.focused = field;
                    field.text = text;
                }
                else go.GetComponent<Slider>().value = float.Parse(text, CultureInfo.InvariantCulture);
                Input.Press(KeyCode.None);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
            return true;
        }

        /// <summary>
        /// One "path: value" line for each active Text, InputField and Toggle under the named object, or on
        /// the whole screen, and for each Image showing a sprite ("&lt;sprite name&gt;"); empty Texts are left out.
        /// </summary>
        public static List<string> Show(string nameOrPath = null)
        {
            List<string> lines = new List<string>();
            IEnumerable<GameObject> tops = nameOrPath == null ? roots.ToList() : new[] { Find(nameOrPath) }.Where(g => g != null);
            foreach (GameObject top in tops)
            {
                foreach (GameObject go in Descendants(top))
                {
                    if (!go.activeInHierarchy) continue;
                    foreach (Component c in go.components)
                    {
                        string value = null;
                        if (c is Text && ((Text)c).enabled && !string.IsNullOrEmpty(((Text)c).text)) value = ((Text)c).text;
                        else if (c is InputField) value = "[" + ((InputField)c).text + "]";
                        else if (c is Toggle) value = ((Toggle)c).isOn ? "(on)" : "(off)";
                        else if (c is Image && ((Image)c).sprite != null) value = "<" + ((Image)c).sprite.name + ">";
                        if (value != null) lines.Add(PathOf(go) + ": " + value.Replace("\n", "\\n"));
                    }
                }
            }
            return lines;
        }
    }
}
