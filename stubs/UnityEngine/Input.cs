// Stand-in for UnityEngine.Input: mouse (tap) presses and touches. The player or a test presses a button with
// PressMouseButton (releases with ReleaseMouseButton, moves with MoveMouse) or touches with Touch;
// each is seen during the next frame only.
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

        static readonly Dictionary<int, int> releasedFrame = new Dictionary<int, int>();
        static readonly List<KeyValuePair<int, Touch>> touches = new List<KeyValuePair<int, Touch>>();

        public static Vector3 mousePosition { get; private set; }

        /// <summary>Moves the mouse to a screen position (pixels).</summary>
        public static void MoveMouse(float x, float y) { mousePosition = new Vector3(x, y, 0f); }

        /// <summary>Releases a mouse button for the next frame.</summary>
        public static void ReleaseMouseButton(int button) { releasedFrame[button] = Engine.Frame + 1; }

        public static bool GetMouseButtonUp(int button)
        {
            int frame;
            return releasedFrame.TryGetValue(button, out frame) && frame == Engine.Frame;
        }

        /// <summary>A finger in that phase at a screen position (pixels) during the next frame.</summary>
        public static void Touch(TouchPhase phase, float x, float y)
        {
            touches.Add(new KeyValuePair<int, Touch>(Engine.Frame + 1, new Touch { phase = phase, position = new Vector2(x, y) }));
        }

        static List<Touch> Current { get { touches.RemoveAll(t => t.Key < Engine.Frame); return touches.FindAll(t => t.Key == Engine.Frame).ConvertAll(t => t.Value); } }

        public static int touchCount { get { return Current.Count; } }

        public static Touch GetTouch(int index) { return Current[index]; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }
}
