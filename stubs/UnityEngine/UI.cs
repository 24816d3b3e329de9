// Stand-in for UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems and TextMeshPro (TMPro): the widgets
// keep their state (texts, slider values clamped to min/max, toggles, dropdowns, images) so the host can read the screen. Own code.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [System.Serializable]
    public class UnityEvent : ICopiedValue
    {
        List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray()) call();
        }
        object ICopiedValue.copy()
        {
            UnityEvent copy = (UnityEvent)System.Activator.CreateInstance(GetType());
            // Runtime listeners carry over into the copy here, whereas Unity drops AddListener
            // listeners on Instantiate and copies only persistent ones.
            copy.listeners.AddRange(listeners);
            return copy;
        }
    }

    [System.Serializable]
    public class UnityEvent<T0> : ICopiedValue
    {
        List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToArray()) call(arg0);
        }
        object ICopiedValue.copy()
        {
            UnityEvent<T0> copy = new UnityEvent<T0>();
            copy.listeners.AddRange(listeners);
            return copy;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public enum InputButton { Left, Right, Middle }
        public InputButton button;
    }

    public class EventSystem : Behaviour
    {
        public static EventSystem current => Object.FindObjectOfType<EventSystem>();
        public GameObject currentSelectedGameObject { get; private set; }
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
    }
}

namespace UnityEngine.UI
{
    public class Selectable : Behaviour
    {
        public void Select() => EventSystems.EventSystem.current?.SetSelectedGameObject(gameObject);
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    /// <summary>
    /// Clicks never reach onClick here, because this Button does not implement
    /// IPointerClickHandler, unlike Unity's.
    /// </summary>
    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        float value_;
        float min_value;
        float max_value = 1f;
        public bool wholeNumbers;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        public float minValue { get => min_value; set { min_value = value; this.value = value_; } }
        public float maxValue { get => max_value; set { max_value = value; this.value = value_; } }
        public float value
        {
            get => value_;
            set
            {
                float clamped = Mathf.Clamp(wholeNumbers ? Mathf.Round(value) : value, min_value, max_value);
                if (clamped == value_) return;
                value_ = clamped;
                onValueChanged.Invoke(value_);
            }
        }
    }

    public class Toggle : Selectable
    {
        /// <summary>
        /// Setting isOn raises no event here, unlike Unity's Toggle, which invokes onValueChanged.
        /// </summary>
        public bool isOn;
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Behaviour
    {
        public string text = "";
    }

    public class TMP_InputField : UnityEngine.UI.Selectable
    {
        public string text = "";
    }

    public class TMP_Dropdown : UnityEngine.UI.Selectable
    {
        int value_;
        public UnityEvent<int> onValueChanged = new UnityEvent<int>();

        public int value
        {
            get => value_;
            // Any value is accepted with no clamping to an options list, unlike TMP_Dropdown.
            set
            {
                if (value == value_) return;
                value_ = value;
                onValueChanged.Invoke(value_);
            }
        }
    }
}
