/*
 * Holds the name, size, CRC and hash of each asset bundle, keyed by file name, and fills that
 * table from a CSV file, a local binary file or a URL. The binary form is a serialized version
 * string followed by an AES-encrypted serialized AssetBundleInfo array, and the version string
 * also serves as the decryption IV. The download coroutine retries within a time limit and then
 * shows a retry dialog. Each successful load replaces the table, which the getters read, logging
 * an error and returning a default value for unknown names.
 */
using UnityEngine;
using System.Collections;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System;
using System.Runtime.Serialization;
using Logic.Util;

namespace Circle
{
    /// <summary>
    /// AssetBundleのバージョン情報リスト
    /// </summary>
    public class AssetVersionList
    {
        [Serializable]
        public struct AssetBundleInfo
        { 
            public string fileName;
            public long fileSize;
            public uint crc;
            public string hash;
        }

        /// <summary>
        /// 想定した型のみ復元を許可する
        /// </summary>
        sealed class AssetBundleInfoBinder : SerializationBinder
        {
            /// <summary>
            /// Only the struct, its array and string may be restored, which are the types
            /// LoadFromStream reads; any other type name in the data throws SerializationException
            /// and stops the load.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(AssetBundleInfo).FullName) return typeof(AssetBundleInfo);
                if (typeName == typeof(AssetBundleInfo[]).FullName) return typeof(AssetBundleInfo[]);
                if (typeName == typeof(string).FullName) return typeof(string);
                throw new SerializationException(string.Format("type [{0}] is not allowed", typeName));
            }
        }

        /// <summary>
        /// Keyed by fileName; each load clears it first, and when a name appears twice the later
        /// entry overwrites the earlier one.
        /// </summary>
        Dictionary<string, AssetBundleInfo> assetBundleInfoDic = new Dictionary<string, AssetBundleInfo>();

        //暗号化用キー
        public static readonly string EncryptKey = "REPLACE_WITH_32_CHAR_SECRET_KEY!";
        //暗号化用パスワードの文字数
        public static readonly int EncryptPasswordCount = 16;
        //暗号化用パスワードをランダムで作成する時に使う文字列
        public static readonly string PasswordChars = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";

        public Dictionary<string, AssetBundleInfo> AssetBundleInfoDic { get { return assetBundleInfoDic;} private set { assetBundleInfoDic = value; } }

        public string[] GetAllAssetBundles()
        {
            string[] keys = new string[AssetBundleInfoDic.Count];
            AssetBundleInfoDic.Keys.CopyTo(keys, 0);
            return keys;
        }

        /// <summary>
        /// An unknown name logs an error and returns a default Hash128 instead of throwing.
        /// </summary>
        public Hash128 GetAssetBundleHash(string bundleName)
        {
            if (!AssetBundleInfoDic.ContainsKey(bundleName))
            {
                UnityEngine.Debug.LogError(string.Format("[{0}] is not found", bundleName));
                return new Hash128();
            }

            // Hash128.Parse reads the hex text stored in the entry's hash string.
            return Hash128.Parse(AssetBundleInfoDic[bundleName].hash);            
        }

        /// <summary>
        /// Like the size getter, an unknown name logs an error and yields 0.
        /// </summary>
        public uint GetAssetBundleCRC(string bundleName)
        {
            if (!AssetBundleInfoDic.ContainsKey(bundleName))
            {
                UnityEngine.Debug.LogError(string.Format("[{0}] is not found", bundleName));
                return default(uint);
            }

            return AssetBundleInfoDic[bundleName].crc;
        }

        public long GetAssetBundleSize(string bundleName)
        {
            if (!AssetBundleInfoDic.ContainsKey(bundleName))
            {
                UnityEngine.Debug.LogError(string.Format("[{0}] is not found", bundleName));
                return default(long);
            }

            return AssetBundleInfoDic[bundleName].fileSize;
        }

        public long GetTotalAssetBundleSize()
        {
            long totalSize = 0;
            foreach (var bundle in assetBundleInfoDic)
            {
                totalSize += bundle.Value.fileSize;
            }

            return totalSize;
        }

        /// <summary>
        /// Unknown names log an error and add 0, so ["a","x"] with a at 100 bytes and x missing
        /// gives 100.
        /// </summary>
        public long GetTotalAssetBundleSize(string[] bundleNames)
        {
            long totalSize = 0;
            foreach(var bundleName in bundleNames)
            {
                totalSize += GetAssetBundleSize(bundleName);
            }

            return totalSize;
        }


        /// <summary>
        /// Each line must be fileName,size,crc,hash; a malformed line throws, is logged, and ends
        /// the load, leaving only the lines parsed before it.
        /// </summary>
        public void LoadFromCSV(string path)
        {
            try
            {
                AssetBundleInfoDic.Clear();
                var lines = File.ReadAllLines(path);
                foreach (var line in lines)
                {
                    string[] id = line.Split(',');

                    AssetBundleInfo info = new AssetBundleInfo();
                    info.fileName = id[0];
                    info.fileSize = Int64.Parse(id[1]);
                    info.crc = uint.Parse(id[2]);
                    info.hash = id[3];
                    AssetBundleInfoDic[info.fileName] = info;
                }
            }
            catch(Exception ex)
            {
                UnityEngine.Debug.LogError(ex.Message);
            }
        }

        private void LoadFromStream(Stream stream)
        {
            var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            formatter.Binder = new AssetBundleInfoBinder();
            // The stream begins with the version string, which is needed as the IV, so it must be
            // read before the encrypted remainder.
            string version = (string)formatter.Deserialize(stream);

            // Everything from the current position to the end of the stream is the encrypted
            // array.
            int remainingByte = (int)(stream.Length - stream.Position);
            byte[] encryptedFileListBinary = new byte[remainingByte];
            stream.Read(encryptedFileListBinary, 0, remainingByte);

            byte[] decryptedFileListBinary;
            Decrypt(encryptedFileListBinary, version, out decryptedFileListBinary);

            // The same formatter, with its restricting binder, deserializes the decrypted array.
            MemoryStream memStream = new MemoryStream(decryptedFileListBinary);
            AssetBundleInfo[] assetbundleInfoArray = (AssetBundleInfo[])formatter.Deserialize(memStream);

            // Clearing happens only after decryption and deserialization succeed, so an exception
            // in either leaves the previous table in place.
            AssetBundleInfoDic.Clear();
            foreach (var assetBundleInfo in assetbundleInfoArray)
            {
                AssetBundleInfoDic[assetBundleInfo.fileName] = assetBundleInfo;
            }
        }


        public void LoadFromBinary(string path)
        {
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                LoadFromStream(fs);
            }
        }

        /// <summary>
        /// Repeats whole download rounds until one succeeds, yielding to the retry dialog after
        /// each failed round; it has no limit of its own on rounds.
        /// </summary>
        public IEnumerator Download(string url)
        {
            bool result = false;

            while (result == false)
            {
                yield return Download(url, (bool res) => { result = res; });
                if (result == false)
                {
                    yield return AssetBundleManager.ShowRetryDialog();
                }
            }
        }

        IEnumerator Download(string url, System.Action<bool> onFinished)
        {
            float startTime = Time.time;
            // The elapsed time is checked before each attempt, so an attempt that starts just
            // under TimeLimit can run up to TimeOut past it.
            while (Time.time - startTime < AssetBundleManager.TimeLimit)
            {
                using (var www = new WWW(url))
                {
                    yield return www.WaitForCompletion(AssetBundleManager.TimeOut);

                    if (String.IsNullOrEmpty(www.error) && www.isDone)
                    {
                        var memStream = new MemoryStream(www.bytes);
                        this.LoadFromStream(memStream);
                        onFinished(true);
                        yield break;
                    }

                    UnityEngine.Debug.LogWarning(string.Format("error:AssetVersionListの読み込み失敗:{0}", www.error));
                }
              
                // A failed attempt waits RetryInterval seconds before the time check decides
                // whether to try again.
                yield return new WaitForSeconds(AssetBundleManager.RetryInterval);
                UnityEngine.Debug.Log("AssetVersionList の読み込みをリトライします");

            }
            onFinished(false);
        }


        /// <summary>
        /// The key is the UTF-8 bytes of EncryptKey and the IV the UTF-8 bytes of the version
        /// string, so they must encode to 32 and 16 bytes to match the 256-bit key and 128-bit
        /// block.
        /// </summary>
        static void Decrypt(byte[] src, string iv, out byte[] dst)
        {
            /// AES(Rijndael)で復号化
            dst = new byte[src.Length];

            using (var aes = new RijndaelManaged())
            {
                aes.Padding = PaddingMode.PKCS7;
                aes.Mode = CipherMode.CBC;
                aes.KeySize = 256;
                aes.BlockSize = 128;

                byte[] keyBytes = Encoding.UTF8.GetBytes(EncryptKey);
                byte[] ivBytes = Encoding.UTF8.GetBytes(iv);

                using (ICryptoTransform decryptor = aes.CreateDecryptor(keyBytes, ivBytes))
                using (var msDec = new MemoryStream(src))
                using (var csDec = new CryptoStream(msDec, decryptor, CryptoStreamMode.Read))
                {
                    // dst is sized to the ciphertext, which PKCS7 padding makes longer than the
                    // plaintext, so bytes beyond what Read fills stay zero.
                    csDec.Read(dst, 0, dst.Length);
                }
            }
        }
    }
}
