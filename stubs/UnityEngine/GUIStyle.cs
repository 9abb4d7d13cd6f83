// Stand-in for Unity's IMGUI styles GUIStyle and GUIStyleState: plain holders of the values set on
// them (nothing is drawn).
namespace UnityEngine
{
    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }
}
