// Stand-in for UnityEngine.Handheld (not the engine): there is no device to shake, so Vibrate
// prints that it was asked.
namespace UnityEngine
{
    public static class Handheld
    {
        public static void Vibrate()
        {
            System.Console.WriteLine("[device] vibrate");
        }
    }
}
