// Stand-in for UnityEngine's Canvas: a canvas draws nothing.
namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace,
    }

    public class Canvas : Behaviour
    {
        public int sortingOrder;
        public RenderMode renderMode;
        public Camera worldCamera;
    }

    public enum TextureFormat
    {
        ARGB32 = 5,
    }
}
