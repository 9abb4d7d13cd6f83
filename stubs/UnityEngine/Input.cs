// Stand-in for UnityEngine.Input: mouse (tap) presses. The player or a test presses a button with
// PressMouseButton; GetMouseButtonDown sees the press during the next frame only.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly Dictionary<int, int> pressedFrame = new Dictionary<int, int>();

        /// <summary>Presses a mouse button (0 is a tap) for the next frame.</summary>
        public static void PressMouseButton(int button) { pressedFrame[button] = Engine.Frame + 1; }

        public static bool GetMouseButtonDown(int button)
        {
            int frame;
            return pressedFrame.TryGetValue(button, out frame) && frame == Engine.Frame;
        }

        /// <summary>Releases a mouse button during the next frame.</summary>
        public static void ReleaseMouseButton(int button) { releasedFrame[button] = Engine.Frame + 1; }

        static readonly Dictionary<int, int> releasedFrame = new Dictionary<int, int>();

        public static bool GetMouseButtonUp(int button)
        {
            int frame;
            return releasedFrame.TryGetValue(button, out frame) && frame == Engine.Frame;
        }

        // 画面上の指やマウスの位置（この代替には指がないので touchCount は 0）
        public static Vector3 mousePosition;
        public static int touchCount { get { return 0; } }
        public static Touch GetTouch(int index) { throw new System.ArgumentOutOfRangeException("index"); }
    }
}

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }
}
