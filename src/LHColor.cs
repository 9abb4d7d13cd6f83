/*
 * Provides a fixed palette of colors built from six-digit hex strings. Each base color is parsed
 * on first access and cached in a private static property, with Color.clear marking a value not
 * yet set. The Thin variants read a base color and lower its alpha to 0.8.
 */
using System;

public class LHColor
{
    public static UnityEngine.Color Yellow
    {
        get
        {
            // Color.clear is (0, 0, 0, 0), which matches the default value of an unset Color, so
            // the first read parses the string and later reads return the cached value.
            if (LHColor.y == UnityEngine.Color.clear)
            {
                LHColor.y = LHColor.ConvertColor("FFCC00");
            }
            return LHColor.y;
        }
    }

    public static UnityEngine.Color Green
    {
        get
        {
            if (LHColor.g == UnityEngine.Color.clear)
            {
                LHColor.g = LHColor.ConvertColor("99CC00");
            }
            return LHColor.g;
        }
    }

    public static UnityEngine.Color Blue
    {
        get
        {
            if (LHColor.b == UnityEngine.Color.clear)
            {
                LHColor.b = LHColor.ConvertColor("0099CC");
            }
            return LHColor.b;
        }
    }

    public static UnityEngine.Color Red
    {
        get
        {
            if (LHColor.r == UnityEngine.Color.clear)
            {
                LHColor.r = LHColor.ConvertColor("FF3366");
            }
            return LHColor.r;
        }
    }

    public static UnityEngine.Color TextColor
    {
        get
        {
            if (LHColor.tex == UnityEngine.Color.clear)
            {
                LHColor.tex = ConvertColor("967846");
            }
            return LHColor.tex;
        }
    }

    public static UnityEngine.Color BtnColor
    {
        get
        {
            if (LHColor.btn == UnityEngine.Color.clear)
            {
                LHColor.btn = ConvertColor("B43700");
            }
            return LHColor.btn;
        }
    }

    public static UnityEngine.Color ThinGreen
    {
        get
        {
            var col = Green;
            // Color is a struct, so changing alpha here alters only the local copy and not the
            // cached Green.
            col.a = 0.8f;
            return col;
        }
    }

    public static UnityEngine.Color ThinBlue
    {
        get
        {
            var col = Blue;
            col.a = 0.8f;
            return col;
        }
    }

    public static UnityEngine.Color ThinRed
    {
        get
        {
            var col = Red;
            col.a = 0.8f;
            return col;
        }
    }

    public static UnityEngine.Color ThinBtn
    {
        get
        {
            var col = BtnColor;
            col.a = 0.8f;
            return col;
        }
    }

    private static UnityEngine.Color y { get; set; }

    private static UnityEngine.Color g { get; set; }

    private static UnityEngine.Color b { get; set; }

    private static UnityEngine.Color r { get; set; }

    private static UnityEngine.Color tex { get; set; }

    private static UnityEngine.Color btn { get; set; }

    /// <summary>
    /// Expects at least six hex digits with no leading marker: shorter input makes Substring throw,
    /// and non-hex digits make Convert.ToInt32 throw. Alpha is always 1.
    /// </summary>
    public static UnityEngine.Color ConvertColor(string inValue)
    {
        // Each channel divides by 256, so FF gives 255/256, about 0.996, never exactly 1; "FFCC00"
        // yields roughly (0.996, 0.797, 0).
        var r = Convert16(inValue.Substring(0, 2)) / 256f;
        var g = Convert16(inValue.Substring(2, 2)) / 256f;
        var b = Convert16(inValue.Substring(4, 2)) / 256f;
        return (new UnityEngine.Color(r, g, b, 1f));
    }

    private static int Convert16(string inValue)
    {
        return (Convert.ToInt32(inValue, 16));
    }
}
