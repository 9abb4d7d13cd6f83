// Stand-in for TextMesh Pro's TextMeshProUGUI: it holds its text and colour, and prints each text
// set as "[text] <object path>: <text>" (a text set again frame after frame, once), as the UI Text stand-in does.
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : MaskableGraphic
    {
        string shown = "";
        int setFrame = -2;
        public UnityEngine.Color32 faceColor = new UnityEngine.Color32(255, 255, 255, 255);

        public string text
        {
            get { return shown; }
            set
            {
                if (setFrame >= (setFrame = UnityEngine.Time.frameCount) - 1 && shown == (value ?? "")) return;	// the same text set again frame after frame is printed once
                shown = value ?? "";
                Show(this, shown);
            }
        }

        /// <summary>How many characters of the text are shown.</summary>
        public int maxVisibleCharacters = 99999;
    }
}
