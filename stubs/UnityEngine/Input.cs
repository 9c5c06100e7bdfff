// Stand-in for the Unity engine (plain: state, frames, messages; nothing drawn).
// Input: the host sets a key, a mouse press or touches for one frame; the first touch is also the mouse.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static bool mouseDown;
        internal static Touch[] touchList = new Touch[0];

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && mouseDown;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        public static int touchCount
        {
            get { return touchList.Length; }
        }

        public static Touch GetTouch(int index)
        {
            return touchList[index];
        }

        public static Touch[] touches
        {
            get { return (Touch[])touchList.Clone(); }
        }
    }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Ended
    }

    public enum KeyCode
    {
        Escape = 27,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276
    }
}
