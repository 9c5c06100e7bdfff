// Stand-in for the Unity engine (plain: state, frames, messages; nothing drawn).
// UI parts (state only) and UnityEvent. A screen's click is onClick.Invoke() on an interactable button.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            _listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (var call in _listeners.ToArray()) call();
        }

        // A cloned button gets its own event holding the same listeners.
        internal UnityEvent Copy()
        {
            var copy = (UnityEvent)System.Activator.CreateInstance(GetType());
            copy._listeners.AddRange(_listeners);
            return copy;
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Text : Graphic
    {
        public string text;
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public bool interactable = true;
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    // Named by a using alias only.
    public class Toggle : Behaviour
    {
    }
}
