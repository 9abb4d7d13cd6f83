/*
 * Wraps a Java-side battery helper: Start creates the Java object, and the two getters call its
 * static methods for state and level, returning the fixed values -2 and 10 while the object is
 * still null, as it is before Start has run.
 */
using UnityEngine;

namespace Circle
{
    public class BatteryManager : MonoBehaviour
    {
        private AndroidJavaObject androidJavaObject;
        void Start()
        {
            androidJavaObject = new AndroidJavaObject("com.example.devuser.lib.GetBattery");
        }

        public int GetBatteryStatus()
        {
            if (androidJavaObject != null)
            {
                return androidJavaObject.CallStatic<int>("BatteryState");
            }
            else
            {
                return -2;
            }
        }
        public int GetBatteryLevel()
        {
            if (androidJavaObject != null)
            {
                return androidJavaObject.CallStatic<int>("BatteryLevel");
            }
            else
            {
                return 10;
            }
        }

        void Update()
        {

        }
    }
}
