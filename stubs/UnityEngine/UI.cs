// Stand-in for UnityEngine.UI: the components the scripts use (Text, Image, Button, Toggle, ToggleGroup,
// InputField, Slider, GridLayoutGroup), holding their values and raising their events; nothing is drawn.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
        public int fontSize = 14;

        public float preferredWidth { get { return (text ?? string.Empty).Length * fontSize * 0.5f; } }
        public float preferredHeight { get { return (text ?? string.Empty).Split('\n').Length * fontSize * 1.2f; } }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;

        /// <summary>
        /// The graphic a button tints: the Image on the same object, made blank when the layout gave none.
        /// </summary>
        public Image image
        {
            get { return GetComponent<Image>() ?? gameObject.AddComponent<Image>(); }
        }

        public virtual void Select() { Input.focused = this; }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class ToggleGroup : MonoBehaviour
    {
        public bool allowSwitchOff;
    }

    /// <summary>
    /// Turning a grouped toggle on turns the others of its group off; every change raises onValueChanged.
    /// </summary>
    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public ToggleGroup group;
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool on;

        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                if (value && group != null)
                {
                    foreach (Toggle other in PlayerLoop.AllComponents<Toggle>())
                        if (other != this && other.group == group && other.on) other.isOn = false;
                }
                onValueChanged.Invoke(value);
            }
        }
    }

    /// <summary>
    /// Its textComponent, when set, displays the text as it changes.
    /// </summary>
    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public Text textComponent;
        string value = string.Empty;

        public string text
        {
            get { return value; }
            set
            {
                string next = value ?? string.Empty;
                if (this.value == next) return;
                this.value = next;
                if (textComponent != null) textComponent.text = next;
                onValueChanged.Invoke(next);
            }
        }

        public bool isFocused { get { return Input.focused == this; } }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        public float minValue;
        public float maxValue = 1f;
        public bool wholeNumbers;
        public SliderEvent onValueChanged = new SliderEvent();
        float current;

        public float value
        {
            get { return current; }
            set
            {
                float next = Mathf.Clamp(wholeNumbers ? Mathf.RoundToInt(value) : value, minValue, maxValue);
                if (current == next) return;
                current = next;
                onValueChanged.Invoke(next);
            }
        }
    }

    public abstract class LayoutGroup : MonoBehaviour
    {
        public RectOffset padding = new RectOffset();
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;
    }
}
