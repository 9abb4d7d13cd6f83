// Stand-in for UnityEngine.UI's Dropdown: it holds the index of the chosen option.
namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        public int value { get; set; }
    }
}
