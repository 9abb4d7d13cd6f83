// Stand-in for UnityEngine.UI's InputField: it holds the typed text and prints it, as the Text
// stand-in does. The player types into it by setting text and calling the OnEndEdit handler, as
// its onEndEdit event would.
namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        string typed = "";

        public string text
        {
            get { return typed; }
            set
            {
                typed = value ?? "";
                Graphic.Show(this, typed);
            }
        }
    }
}
