// The start: builds the boot scene, runs the frame loop at a fixed step and reads the typed
// commands `scene NAME`, `call TYPE.METHOD [ARG...]`, `wait SECONDS` and `quit`.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        public const float Step = 1f / 30f;

        /// <summary>The game server stand-in this start runs, when no --server is given.</summary>
        static GameServer.Server server;

        /// <summary>Where the game server is: http://HOST:PORT/ (game API at game/connect, bridge at bridge).</summary>
        public static string ServerUrl;

        public static int Main(string[] args)
        {
            int at = Array.IndexOf(args, "--server");
            if (at >= 0)
                ServerUrl = args[at + 1].TrimEnd('/') + "/";
            else
            {
                server = new GameServer.Server();
                server.Start();
                ServerUrl = server.Url;
                Console.WriteLine("[server] game server stand-in at " + ServerUrl);
            }
            Start();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                if (line == "quit")
                    break;
                try
                {
                    Run(line);
                }
                catch (Exception e)
                {
                    Console.WriteLine("[error] " + (e is TargetInvocationException ? e.InnerException : e).Message);
                }
            }
            if (server != null)
                server.Dispose();
            return 0;
        }

        /// <summary>Builds the boot scene and runs its first frame.</summary>
        public static void Start()
        {
            Engine.SceneBuilder = Scenes.Build;
            Engine.BuildScene("Init");
            Runner().StartCoroutine(Boot());
            Engine.Step(Step);
        }

        static IEnumerator Boot()
        {
            yield return GameController.WaitForReady();
            Console.WriteLine("[boot] ready, frame rate " + Application.targetFrameRate);
            if (ServerUrl != null)
            {
                // The device UUID is made and saved at the first start and registered with from then on.
                var save = UserDataLoader.SaveData;
                if (string.IsNullOrEmpty(save.UUID))
                {
                    save.UUID = Guid.NewGuid().ToString();
                    UserDataLoader.Save(save);
                }
                LogIn(ServerUrl, "player", save.UUID);
            }
        }

        /// <summary>Points the game at the server and logs in: the bridge call, then the registration finish.</summary>
        public static void LogIn(string serverUrl, string nativeToken, string uuid)
        {
            var manager = Circle.Common.SCWeb.NetworkSCWebManager.Instance;
            manager.networkConfig.BaseURL = serverUrl.Substring(serverUrl.IndexOf("//") + 2) + "game/connect";
            Circle.Data.GameData.UrlBridgeRoot = serverUrl + "bridge";
            VELBEVEX.Network.NetworkSetting.ApiServerAddress = serverUrl.TrimEnd('/');
            manager.CreateNative(nativeToken, uuid, native =>
            {
                var auth = NetworkSCWebSetting.Instance.Auth;
                Console.WriteLine("[login] bridge: " + native.ErrorCode + ", shared key " + auth.SharedSecurityKey + ", native session " + auth.NativeSessionId);
                if (native.ErrorCode == Circle.Common.SCWeb.NetworkSCWebError.NoError)
                    manager.Finish(finish =>
                    {
                        Console.WriteLine("[login] register finish: " + finish.ErrorCode + ", uuid " + uuid);
                        Circle.Common.SCWeb.NetworkSCWebManager.SetRegistaered(finish.ErrorCode == Circle.Common.SCWeb.NetworkSCWebError.NoError);
                    });
            });
        }

        /// <summary>Wall-clock seconds a game second takes: 1 runs in real time, as a device does.</summary>
        public static float Pace = 1f;

        /// <summary>Runs frames for that much game time, paced to the wall clock.</summary>
        public static void Wait(float seconds)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            float frames = 0f;
            for (float t = 0f; t < seconds - 1e-4f; t += Step)
            {
                Engine.Step(Step);
                frames += Step * Pace;
                var ahead = frames - (float)clock.Elapsed.TotalSeconds;
                if (ahead > 0f)
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(ahead));
            }
        }

        public static void Run(string line)
        {
            var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            switch (words[0])
            {
            case "scene":
                UnityEngine.SceneManagement.SceneManager.LoadScene(words[1]);
                Engine.Step(Step);
                break;
            case "wait":
                Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            case "call":
                var result = Call(words[1], words.Skip(2).ToArray());
                if (result != null)
                    Console.WriteLine("[returned] " + Show(result));
                break;
            default:
                Console.WriteLine("[error] unknown command: " + words[0] + " (scene, call, wait, quit)");
                break;
            }
        }

        /// <summary>
        /// Invokes a public method of the live component of that type, or a static one, as a
        /// button's OnClick would. A returned coroutine is run on the frame loop.
        /// </summary>
        public static object Call(string target, string[] words)
        {
            int dot = target.LastIndexOf('.');
            var type = FindType(target.Substring(0, dot));
            var name = target.Substring(dot + 1);
            var method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                .Where(m => m.Name == name && Fits(m, words.Length))
                .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
            if (method == null)
                throw new MissingMethodException(type.Name + "." + name + " with " + words.Length + " argument(s)");
            object instance = null;
            if (!method.IsStatic)
            {
                instance = typeof(UnityEngine.Object).IsAssignableFrom(type) ? UnityEngine.Object.FindObjectOfType(type) : Kept(type);
                if (instance == null)
                    throw new InvalidOperationException("no live " + type.Name);
            }
            if (ReportsStoreAnswer(instance, name, words))
                throw new InvalidOperationException(type.Name + "." + name + ": only the store reports a purchase or a consume as done");
            var parameters = method.GetParameters();
            var values = new object[parameters.Length];
            int w = 0;
            for (int i = 0; i < parameters.Length; i++)
            {
                var p = parameters[i];
                if (IsCallback(p.ParameterType))
                    values[i] = Printer(p.ParameterType, name + "." + p.Name);
                else
                    values[i] = w < words.Length ? Parse(words[w++], p.ParameterType) : p.DefaultValue;
            }
            var result = method.Invoke(instance, values);
            if (result is IEnumerator)
            {
                Runner().StartCoroutine(RunAndTell((IEnumerator)result, target));
                return null;
            }
            return method.ReturnType == typeof(void) ? null : result ?? "null";
        }

        /// <summary>
        /// How the store tells billing that a purchase or a consume is done: only the billing stand-in
        /// (which answers unpaid) and a test's own call may, so no typed call reaches them, by name
        /// (SendMessage, Invoke) neither.
        /// </summary>
        static readonly string[] storeAnswers = { "Success", "SavePurchaseSuccess", "SaveReceiptData", "OnOnConsumeSuccess" };

        static bool ReportsStoreAnswer(object instance, string name, string[] words)
        {
            var go = instance as GameObject ?? (instance as Component)?.gameObject;
            return go != null && go.GetComponent<Payment.PaymentBase>() != null && (storeAnswers.Contains(name) || words.Any(storeAnswers.Contains));
        }

        /// <summary>One kept instance per plain (non-component) class, for calls to its methods.</summary>
        static readonly Dictionary<Type, object> kept = new Dictionary<Type, object>();

        static object Kept(Type type)
        {
            object instance;
            if (!kept.TryGetValue(type, out instance))
                kept[type] = instance = Activator.CreateInstance(type);
            return instance;
        }

        static IEnumerator RunAndTell(IEnumerator routine, string name)
        {
            yield return routine;
            Console.WriteLine("[done] " + name);
        }

        static MonoBehaviour Runner()
        {
            var found = UnityEngine.Object.FindObjectOfType<PlayerRunner>();
            if (found != null)
                return found;
            var go = new GameObject("PlayerRunner");
            UnityEngine.Object.DontDestroyOnLoad(go);
            return go.AddComponent<PlayerRunner>();
        }

        static bool Fits(MethodInfo method, int count)
        {
            var plain = method.GetParameters().Where(p => !IsCallback(p.ParameterType)).ToList();
            return plain.Count(p => !p.IsOptional) <= count && count <= plain.Count;
        }

        static bool IsCallback(Type type) { return typeof(Delegate).IsAssignableFrom(type); }

        static Type FindType(string name)
        {
            var type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                .FirstOrDefault(t => t.FullName == name || t.Name == name || t.FullName.Replace('+', '.') == name);
            if (type == null)
                throw new TypeLoadException("no type " + name);
            return type;
        }

        static object Parse(string word, Type type)
        {
            if (word == "null" && !type.IsValueType)
                return null;
            if (type == typeof(string))
                return word == "\"\"" ? "" : word;
            if (type.IsEnum)
                return Enum.Parse(type, word);
            if (typeof(GameObject) == type)
                return GameObject.Find(word);
            if (typeof(Component).IsAssignableFrom(type))
                return GameObject.Find(word).GetComponent(type);
            if (type.IsArray)
                return ToArray(word.Split(','), type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return Activator.CreateInstance(type, ToArray(word.Split(','), type.GetGenericArguments()[0]));
            return Convert.ChangeType(word, type, CultureInfo.InvariantCulture);
        }

        static Array ToArray(string[] words, Type element)
        {
            var array = Array.CreateInstance(element, words.Length);
            for (int i = 0; i < words.Length; i++)
                array.SetValue(Parse(words[i], element), i);
            return array;
        }

        /// <summary>A callback that prints what it is called with.</summary>
        static Delegate Printer(Type delegateType, string name)
        {
            var invoke = delegateType.GetMethod("Invoke");
            var parameters = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            var values = Expression.NewArrayInit(typeof(object), parameters.Select(p => Expression.Convert(p, typeof(object))));
            Expression body = Expression.Call(typeof(Program).GetMethod("Tell", BindingFlags.NonPublic | BindingFlags.Static), Expression.Constant(name), values);
            if (invoke.ReturnType != typeof(void))
                body = Expression.Block(body, Expression.Default(invoke.ReturnType));
            return Expression.Lambda(delegateType, body, parameters).Compile();
        }

        static void Tell(string name, object[] values)
        {
            Console.WriteLine("[callback] " + name + "(" + string.Join(", ", values.Select(Show).ToArray()) + ")");
        }

        /// <summary>A value as the console shows it: plain values as they are, objects with their public fields.</summary>
        public static string Show(object value)
        {
            if (value == null)
                return "null";
            var request = value as NwSCWebRequestBase;
            if (request != null)
                return "request{ErrorCode=" + request.ErrorCode + ", ErrorMessage=" + request.ErrorMessage + "}";
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || value is UnityEngine.Object || type.Namespace == "UnityEngine")
                return value.ToString();
            if (value is IEnumerable)
                return "[" + string.Join(", ", ((IEnumerable)value).Cast<object>().Select(Show).ToArray()) + "]";
            var shown = new List<string>();
            foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
                shown.Add(field.Name + "=" + Show(field.GetValue(value)));
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.GetIndexParameters().Length == 0 && p.DeclaringType == type))
                shown.Add(property.Name + "=" + Show(property.GetValue(value, null)));
            return type.Name + "{" + string.Join(", ", shown.ToArray()) + "}";
        }
    }

    /// <summary>Runs coroutines that a typed call returns.</summary>
    public class PlayerRunner : MonoBehaviour { }
}
