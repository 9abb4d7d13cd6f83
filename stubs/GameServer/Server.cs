// Stand-in for the game's server (not rebuilt): an HttpListener on 127.0.0.1 that answers the
// bridge call with a shared key and a session id, and each SCWeb API (bodies decrypted and
// replies encrypted with the project's own ScwebDecrypter/ScwebEncrypter) with a reply of the
// shape its command parses, computed from the request and a small in-memory player state.
// Switches make it answer maintenance or an error code, to run the client's error paths.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Circle.Common.SCWeb;
using LitJson;

namespace GameServer
{
    public partial class Server : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly List<string> sharedKeys = new List<string>();
        readonly Dictionary<string, Func<JsonData, JsonData>> apis = new Dictionary<string, Func<JsonData, JsonData>>();
        readonly Random random = new Random();

        /// <summary>The address the client is pointed at, e.g. http://127.0.0.1:5123/</summary>
        public string Url { get; private set; }

        /// <summary>The game API address (NetworkConfig.BaseURL, without the protocol).</summary>
        public string BaseURL { get { return Url.Substring("http://".Length) + "game/connect"; } }

        /// <summary>The bridge root (GameData.UrlBridgeRoot).</summary>
        public string BridgeRoot { get { return Url + "bridge"; } }

        /// <summary>When set, every game API answers maintenance with this message.</summary>
        public string Maintenance;

        /// <summary>When not 0, every game API answers this error code, with the update flags below.</summary>
        public int ErrorCode;
        public string ErrorMessage = "";
        public bool UpdateFlg;
        public bool ExamineFlg;
        public string UrlUpdate = "";

        /// <summary>API names received, in order.</summary>
        public readonly List<string> Received = new List<string>();

        public Server()
        {
            apis["/verified/register/finish"] = param => { Registered = true; return Object(); };
            AddApis();
        }

        partial void AddApis();

        /// <summary>True once the client has finished registration.</summary>
        public bool Registered { get; private set; }

        public void Start()
        {
            for (int tries = 0; ; tries++)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                Url = "http://127.0.0.1:" + port + "/";
                listener.Prefixes.Clear();
                listener.Prefixes.Add(Url);
                try
                {
                    listener.Start();
                    break;
                }
                catch (HttpListenerException)
                {
                    if (tries > 5)
                        throw;
                }
            }
            var thread = new Thread(Serve) { IsBackground = true, Name = "GameServer" };
            thread.Start();
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    lock (this)
                        Answer(context);
                }
                catch (Exception e)
                {
                    Reply(context, 500, Encoding.UTF8.GetBytes(e.Message));
                }
            }
        }

        void Answer(HttpListenerContext context)
        {
            var body = new MemoryStream();
            context.Request.InputStream.CopyTo(body);
            var path = context.Request.Url.AbsolutePath;
            if (path == "/bridge/native/create")
                Bridge(context, body.ToArray());
            else if (path == "/game/connect")
                Game(context, body.ToArray());
            else if (path == "/sample/" || path == "/sample2/")
                Sample(context, path, body.ToArray());
            else if (path.StartsWith("/assets/"))
                Assets(context, path);
            else
                Reply(context, 404, Encoding.UTF8.GetBytes("no such address"));
        }

        // ブリッジ: 平文 JSON を受け、共有鍵とネイティブセッションIDを返す
        void Bridge(HttpListenerContext context, byte[] body)
        {
            var request = JsonMapper.ToObject(Encoding.UTF8.GetString(body));
            var encoding = context.Request.Headers["Accept-Encoding"] ?? "";
            Received.Add("bridge:" + (string)request["nativeToken"] + (encoding.Contains("gzip") ? " gzip" : ""));
            var key = Guid.NewGuid().ToString("N").Substring(0, 16);
            sharedKeys.Add(key);
            var reply = Object();
            reply["error"] = Error(0, "");
            reply["sharedSecurityKey"] = key;
            reply["nativeSessionId"] = Guid.NewGuid().ToString("N");
            var bytes = Encoding.UTF8.GetBytes(reply.ToJson());
            if (encoding.Contains("gzip"))
            {
                var zipped = new MemoryStream();
                using (var gzip = new GZipStream(zipped, CompressionMode.Compress))
                    gzip.Write(bytes, 0, bytes.Length);
                bytes = zipped.ToArray();
                context.Response.AddHeader("Content-Encoding", "gzip");
            }
            Reply(context, 200, bytes);
        }

        // ゲームAPI: 鍵で復号し、api_name の処理結果を同じ鍵で暗号化して返す
        void Game(HttpListenerContext context, byte[] body)
        {
            string key = null;
            JsonData request = null;
            foreach (var candidate in new[] { "" }.Concat(Enumerable.Reverse(sharedKeys)))
            {
                if ((body.Length > 0 && (body[0] & 1) == 1) != (candidate != ""))
                    continue;
                var plain = new ScwebDecrypter(body, candidate).Get();
                if (plain == null)
                    continue;
                try
                {
                    request = JsonMapper.ToObject(Encoding.UTF8.GetString(plain));
                    key = candidate;
                    break;
                }
                catch (JsonException)
                {
                }
            }
            if (request == null)
            {
                Reply(context, 400, Encoding.UTF8.GetBytes("the body does not decrypt with any key handed out"));
                return;
            }
            var api = (string)request["api_name"];
            Received.Add(api);
            var reply = Object();
            Func<JsonData, JsonData> handler;
            if (Maintenance != null)
                reply["error"] = Error((int)NetworkSCWebError.Maintenance, Maintenance);
            else if (ErrorCode != 0)
            {
                reply["error"] = Error(ErrorCode, ErrorMessage);
                reply["data"] = Object();
                reply["data"]["update_flg"] = UpdateFlg;
                reply["data"]["examine_flg"] = ExamineFlg;
                reply["data"]["url_update"] = UrlUpdate;
            }
            else if (!apis.TryGetValue(api, out handler))
            {
                Reply(context, 404, Encoding.UTF8.GetBytes("no such API " + api));
                return;
            }
            else
            {
                try
                {
                    reply["data"] = handler(request["api_param"]);
                    reply["error"] = Error(0, "");
                }
                catch (ApiError refused)
                {
                    reply["error"] = Error(refused.Code, refused.Message);
                }
            }
            Reply(context, 200, new ScwebEncrypter(Encoding.UTF8.GetBytes(reply.ToJson()), key).Get());
        }

        /// <summary>Thrown by a handler to answer this error code instead of a reply.</summary>
        public class ApiError : Exception
        {
            public readonly int Code;
            public ApiError(int code, string message) : base(message) { Code = code; }
        }

        /// <summary>A JSON array of the given items.</summary>
        public static JsonData ArrayOf(params JsonData[] items) { return ArrayOf((IEnumerable<JsonData>)items); }

        public static JsonData ArrayOf(IEnumerable<JsonData> items)
        {
            var array = new JsonData();
            array.SetJsonType(JsonType.Array);
            foreach (var item in items)
                array.Add(item);
            return array;
        }

        /// <summary>An empty JSON object, to fill.</summary>
        public static JsonData Object()
        {
            var data = new JsonData();
            data.SetJsonType(JsonType.Object);
            return data;
        }

        static JsonData Error(int code, string message)
        {
            var error = Object();
            error["code"] = code;
            error["message"] = message;
            return error;
        }

        static void Reply(HttpListenerContext context, int status, byte[] bytes)
        {
            context.Response.StatusCode = status;
            context.Response.AddHeader("lhf_result", "0");
            context.Response.ContentType = "application/octet-stream";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            if (listener.IsListening)
                listener.Stop();
            listener.Close();
        }

        /// <summary>The item of that id; an id the player doesn't have is refused.</summary>
        public static T Known<T>(Dictionary<int, T> items, int id)
        {
            T item;
            if (!items.TryGetValue(id, out item))
                throw new ApiError((int)NetworkSCWebError.WebError, "存在しないデータです (id " + id + ")");
            return item;
        }
    }
}
