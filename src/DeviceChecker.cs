using UnityEngine;

public class DeviceChecker
{
   public static string DeviceName
   {
      get{
         string deviceName = "UnknownDevice";
         #if UNITY_IPHONE
         #elif UNITY_ANDROID

         AndroidJavaClass clsBuild = new AndroidJavaClass("android.os.Build");
         deviceName = clsBuild.GetStatic<string>("MODEL");
         #elif UNITY_STANDALONE_WIN
         #endif
         return deviceName;
      }
   }
}
