// Stand-in for UnityEngine.UI's graphics (Graphic, Image, Text) and UnityEngine.EventSystems'
// EventSystem. They hold their values; the console is the screen, so every text set is printed
// as "[text] <object path>: <text>" (a text set again frame after frame, once).
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public RectTransform rectTransform { get { return transform as RectTransform; } }

        /// <summary>Prints a text the UI shows, with the path of the object showing it.</summary>
        public static void Show(Component shower, string text)
        {
            var path = new List<string>();
            for (var t = shower.transform; t != null; t = t.parent)
                path.Insert(0, t.gameObject.name);
            Console.WriteLine("[text] " + string.Join("/", path.ToArray()) + ": " + text);
        }
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        public Sprite sprite;
        public Type type;
        public float fillAmount = 1f;
        public bool preserveAspect;

        public void SetNativeSize() { }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
    }

    public class Text : MaskableGraphic
    {
        string shown = "";
        int setFrame = -2;
        public int fontSize = 14;
        public Font font;
        public Material material;

        public virtual string text
        {
            get { return shown; }
            set
            {
                if (setFrame >= (setFrame = Time.frameCount) - 1 && shown == (value ?? "")) return;	// the same text set again frame after frame is printed once
                shown = value ?? "";
                Show(this, shown);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        public static EventSystem current { get { return Object.FindObjectOfType<EventSystem>(); } }
    }
}
