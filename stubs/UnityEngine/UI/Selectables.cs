// Stands in for UnityEngine.UI's controls (Selectable, Button, Toggle, ToggleGroup, InputField, Dropdown, ScrollRect): they keep their
// state and raise their events; the host clicks a Button by invoking its onClick and types into an InputField's text.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool on;
        ToggleGroup g;
        public ToggleGroup group { get => g; set { g?.toggles.Remove(this); g = value; g?.toggles.Add(this); } }

        // Like the engine's, a changed value raises onValueChanged; one turned on turns the others of its group off first.
        public bool isOn
        {
            get => on;
            set { if (on == value) return; on = value; if (on && g) foreach (Toggle t in g.toggles.ToArray()) if (t != this) t.isOn = false; onValueChanged.Invoke(value); }
        }
    }

    public class ToggleGroup : MonoBehaviour { internal readonly System.Collections.Generic.List<Toggle> toggles = new System.Collections.Generic.List<Toggle>(); }

    public class InputField : Selectable
    {
        public string text = "";
    }

    public class Dropdown : Selectable
    {
        public int value;
    }

    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content;
        public float verticalNormalizedPosition;
        public Vector2 velocity;
    }
}
