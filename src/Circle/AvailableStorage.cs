/*
 * Reports free space in whole megabytes on the Android volume holding the app's temporary cache,
 * using the platform StatFs class through Unity's Java bridge.
 */
using UnityEngine;

namespace Circle
{
	public class AvailableStorage : MonoBehaviour {

        public static int GetSpaceFreeMB()
        {
            AndroidJavaObject sf = new AndroidJavaObject("android.os.StatFs", Application.temporaryCachePath);
            double availableBlocks = sf.Call<int>("getAvailableBlocks");
            double blockSize = sf.Call<int>("getBlockSize");
            // Doubles keep the product from overflowing int: 1,000,000 blocks of 4096 bytes give
            // 4,096,000,000 bytes, which divided by 1048576 truncates to 3906.
            double freeBytes = availableBlocks * blockSize;
            int AvailableStorage = (int)(freeBytes / 1048576.0);

            Debug.Log(string.Format("availableBlocks = {0}", availableBlocks));
            Debug.Log(string.Format("blockSize = {0}", blockSize));
            Debug.Log(string.Format("freeBytes = {0}", freeBytes));
            Debug.Log(string.Format("AvailableStorage = {0} MB", AvailableStorage));

            return AvailableStorage;
        }
    }
}
