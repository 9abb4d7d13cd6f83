// Stand-in for the older sample server (VELBEVEX.Network's /sample/ and /sample2/) and for the
// asset host's version list: replies computed from the request, as JSON, or as MessagePack when
// the request accepts application/x-msgpack.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;
using Circle;
using LitJson;
using MessagePack;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>Headers of the last sample request, as received.</summary>
        public System.Collections.Specialized.NameValueCollection SampleHeaders;

        // /sample/: _00 = POST sample_id, _01 = header item_id
        // /sample2/: 同上に加え、_01 = items[i] ヘッダの数、items = {item_id, item_num, item_name}
        void Sample(HttpListenerContext context, string path, byte[] body)
        {
            Received.Add(path);
            var form = Encoding.UTF8.GetString(body).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(pair => pair.Split('=')).ToDictionary(pair => UnityEngine.WWW.UnEscapeURL(pair[0]), pair => UnityEngine.WWW.UnEscapeURL(pair[1]));
            var headers = SampleHeaders = context.Request.Headers;
            string sampleId;
            form.TryGetValue("sample_id", out sampleId);
            var data = new Dictionary<string, object> { { "_00", Number(sampleId) }, { "_01", Number(headers["item_id"]) } };
            if (path == "/sample2/")
            {
                var names = new List<string>();
                for (int i = 0; headers[Uri.EscapeDataString("items[" + i + "]")] != null; i++)
                    names.Add(headers[Uri.EscapeDataString("items[" + i + "]")]);
                data["_01"] = names.Count;
                data["items"] = new Dictionary<string, object> { { "item_id", Number(headers["item_id"]) }, { "item_num", names.Count }, { "item_name", string.Join(",", names.ToArray()) } };
            }
            var reply = new Dictionary<string, object> { { "data", data } };
            bool msgPack = (context.Request.AcceptTypes ?? new string[0]).Contains("application/x-msgpack");
            Reply(context, 200, msgPack ? MessagePackSerializer.Serialize<object>(reply) : Encoding.UTF8.GetBytes(JsonMapper.ToJson(reply)));
        }

        /// <summary>A number where the text is one, else the text as it came.</summary>
        static object Number(string text)
        {
            int number;
            return int.TryParse(text, out number) ? (object)number : text;
        }

        /// <summary>
        /// The binary asset version list made from the CSV list (name,size,crc,hash per line), in the
        /// form AssetVersionList reads: a BinaryFormatter string of random characters used as the IV,
        /// then the BinaryFormatter array AES-encrypted with AssetVersionList.EncryptKey.
        /// </summary>
        public static byte[] AssetList(string csvPath)
        {
            var infos = File.ReadAllLines(csvPath).Select(line => line.Split(',')).Select(id => new AssetVersionList.AssetBundleInfo
            {
                fileName = id[0], fileSize = long.Parse(id[1]), crc = uint.Parse(id[2]), hash = id[3]
            }).ToArray();
            var random = new Random();
            var version = new string(Enumerable.Range(0, AssetVersionList.EncryptPasswordCount)
                .Select(i => AssetVersionList.PasswordChars[random.Next(AssetVersionList.PasswordChars.Length)]).ToArray());
            var formatter = new BinaryFormatter();
            var plain = new MemoryStream();
            formatter.Serialize(plain, infos);
            var file = new MemoryStream();
            formatter.Serialize(file, version);
            using (var aes = new RijndaelManaged { Padding = PaddingMode.PKCS7, Mode = CipherMode.CBC, KeySize = 256, BlockSize = 128 })
            using (var encryptor = aes.CreateEncryptor(Encoding.UTF8.GetBytes(AssetVersionList.EncryptKey), Encoding.UTF8.GetBytes(version)))
            {
                var encrypted = encryptor.TransformFinalBlock(plain.ToArray(), 0, (int)plain.Length);
                file.Write(encrypted, 0, encrypted.Length);
            }
            return file.ToArray();
        }

        // アセットの置き場：バージョンリスト（メンテナンス中は 503）
        void Assets(HttpListenerContext context, string path)
        {
            Received.Add(path);
            if (Maintenance != null)
                Reply(context, 503, Encoding.UTF8.GetBytes(Maintenance));
            else if (path == "/assets/AssetVersionList")
                Reply(context, 200, AssetList(Path.Combine(UnityEngine.Resources.Root, "AssetVersionList.csv")));
            else
                Reply(context, 404, Encoding.UTF8.GetBytes("no such asset"));
        }
    }
}
