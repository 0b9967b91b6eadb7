// Stand-in for UnityEngine.Input: the host presses keys and moves and presses the mouse; a press
// counts as "down" in the frame that follows it. This platform has no touches.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None,
        Backspace,
        Delete,
        Escape,
        Alpha0,
        Alpha1,
        Alpha2,
        Alpha3,
        Alpha4,
        Alpha5,
        Alpha6,
        Alpha7,
        Alpha8,
        Alpha9,
        Keypad0,
        Keypad1,
        Keypad2,
        Keypad3,
        Keypad4,
        Keypad5,
        Keypad6,
        Keypad7,
        Keypad8,
        Keypad9,
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled,
    }

    public struct Touch
    {
        public Vector2 position { get; set; }

        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly Dictionary<KeyCode, int> s_keyDownFrames = new Dictionary<KeyCode, int>();
        static bool s_mousePressed;
        static int s_mouseDownFrame = -1;

        public static Vector3 mousePosition { get; private set; }

        public static int touchCount
        {
            get { return 0; }
        }

        public static Touch GetTouch(int index)
        {
            throw new System.ArgumentException("Index out of bounds.");
        }

        public static bool GetKeyDown(KeyCode key)
        {
            int frame;
            return s_keyDownFrames.TryGetValue(key, out frame) && frame == Time.frameCount;
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && s_mousePressed;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && s_mouseDownFrame == Time.frameCount;
        }

        /// <summary>
        /// Host: the key is down in the next frame.
        /// </summary>
        public static void PressKey(KeyCode key)
        {
            s_keyDownFrames[key] = Time.frameCount + 1;
        }

        /// <summary>
        /// Host: moves the mouse to a screen position, pressing or releasing the left button; a
        /// press is "down" in the next frame.
        /// </summary>
        public static void SetMouse(Vector3 position, bool pressed)
        {
            mousePosition = position;
            if (pressed && !s_mousePressed)
                s_mouseDownFrame = Time.frameCount + 1;
            s_mousePressed = pressed;
        }
    }
}
