// Plain stand-in for UnityEngine.UI (uGUI): Selectable, Button, Graphic, Image, Text, InputField,
// CanvasScaler, holding their values. The host presses a button with Button.Click().
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : Behaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        /// <summary>Host-facing: a press on the button. Invokes onClick only when the button is
        /// interactable, enabled and its object active in the hierarchy; returns whether it did.</summary>
        public bool Click()
        {
            if (!interactable || !enabled || !gameObject.activeInHierarchy) return false;
            onClick.Invoke();
            return true;
        }
    }

    public class Graphic : Behaviour
    {
        public virtual Color color { get; set; } = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Text : Graphic
    {
        public virtual string text { get; set; } = "";
    }

    public class InputField : Selectable
    {
        public string text { get; set; } = "";
    }

    public class CanvasScaler : Behaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
    }
}
