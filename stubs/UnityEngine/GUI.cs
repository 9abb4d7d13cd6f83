// Stand-in for Unity's immediate-mode GUI (GUI.Label). The console is the screen: a label drawn
// in OnGUI is printed as "[gui] x,y: text" for each frame it is drawn.
using System;

namespace UnityEngine
{
    public static class GUI
    {
        public static void Label(Rect position, string text, GUIStyle style)
        {
            Console.WriteLine("[gui] " + position.x + "," + position.y + ": " + text);
        }
    }
}
