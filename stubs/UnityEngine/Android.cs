// Stand-in for Unity's AndroidJavaObject: the device's Java classes that the scripts call, answered
// with the plain values this desktop has (not an Android device). android.os.StatFs reads the free
// space of the disk that holds the path; the battery library reports mains power as a full
// battery. Any other class is not found, as on a device without it.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        // StatFs block size, in bytes
        const int BlockSize = 4096;
        // Android's BatteryManager.BATTERY_STATUS_FULL
        const int BatteryStatusFull = 5;

        readonly string className;
        readonly object[] args;

        public AndroidJavaObject(string className, params object[] args)
        {
            if (className != "android.os.StatFs" && className != "com.example.devuser.lib.GetBattery")
                throw new Exception("java.lang.ClassNotFoundException: " + className);
            this.className = className;
            this.args = args;
        }

        public T Call<T>(string methodName, params object[] args)
        {
            if (className == "android.os.StatFs" && methodName == "getBlockSize")
                return (T)(object)BlockSize;
            if (className == "android.os.StatFs" && methodName == "getAvailableBlocks")
            {
                var path = Path.GetFullPath((string)this.args[0]);
                var drive = DriveInfo.GetDrives().Where(d => path.StartsWith(d.RootDirectory.FullName)).OrderByDescending(d => d.RootDirectory.FullName.Length).First();
                return (T)(object)(int)(drive.AvailableFreeSpace / BlockSize);
            }
            throw new Exception("java.lang.NoSuchMethodError: " + className + "." + methodName);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            if (className == "com.example.devuser.lib.GetBattery" && methodName == "BatteryState")
                return (T)(object)BatteryStatusFull;
            if (className == "com.example.devuser.lib.GetBattery" && methodName == "BatteryLevel")
                return (T)(object)100;
            throw new Exception("java.lang.NoSuchMethodError: " + className + "." + methodName);
        }
    }
}
