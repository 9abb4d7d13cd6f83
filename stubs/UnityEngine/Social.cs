// Stand-in for Unity's Social API (the platform's game service sign-in and achievements). No
// game service is here: showing the achievements screen only prints that it would open.
using System;

namespace UnityEngine
{
    public static class Social
    {
        public static void ShowAchievementsUI()
        {
            Console.WriteLine("[social] achievements UI");
        }
    }
}
