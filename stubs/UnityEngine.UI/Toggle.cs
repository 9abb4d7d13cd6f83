// Stand-in for UnityEngine.UI's Toggle: it holds whether it is on.
namespace UnityEngine.UI
{
    public class Toggle : Selectable
    {
        public bool isOn { get; set; }
    }
}
