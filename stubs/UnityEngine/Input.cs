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
    }
}
