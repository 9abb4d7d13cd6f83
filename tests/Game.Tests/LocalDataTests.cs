/*
 * Tests client data helpers that need no server: the asset version list read from CSV and from its
 * encrypted binary, the resource cache, text files under the data path, Helper's timed action,
 * sorting and saved-byte restore, PackerObject round trips and hex colours. Tests advance game
 * time with Run from Frames, and start coroutines on a fresh GameObject that carries a
 * PlayerRunner. The classes deriving from Online start out logged in. They cover asset download
 * retries with the failure popup, and NwRequest commands parsed as JSON or MessagePack. The last
 * class drives the MsgPack ObjectUnpacker and both parsers' error routing directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Circle;
using Circle.Common;
using Circle.Data;
using MessagePack;
using UnityEngine;
using VELBEVEX;
using VELBEVEX.Network;
using Xunit;

namespace Game.Tests
{
    public class LocalDataTests : Frames
    {
        /// <summary>
        /// Test fixtures are found under Resources.Root, so the asset list tests read files that
        /// ship with the tests and not from the game's data path.
        /// </summary>
        static string ResourceFile(string name) { return Path.Combine(Resources.Root, name); }

        /// <summary>
        /// A coroutine needs a MonoBehaviour host. Each call builds its own GameObject and
        /// PlayerRunner, and the routine only moves forward while frames are run.
        /// </summary>
        static Coroutine Start(IEnumerator routine) { return new GameObject("Runner").AddComponent<Player.PlayerRunner>().StartCoroutine(routine); }

        [Fact]
        public void AssetListLoadsFromCsvAndFromTheEncryptedBinaryAlike()
        {
            // The CSV load is the reference that the binary load below must match exactly.
            var list = new AssetVersionList();
            list.LoadFromCSV(ResourceFile("AssetVersionList.csv"));
            // The array order is compared, so the names must come back in the order the file lists
            // them.
            Assert.Equal(new[] { "bg", "town/spring", "sound" }, list.GetAllAssetBundles());
            // The total is the sum of the sizes of the named bundles: 20480 for bg plus 8192 for
            // sound.
            Assert.Equal(20480 + 8192, list.GetTotalAssetBundleSize(new[] { "bg", "sound" }));
            Assert.Equal(305419896u, list.GetAssetBundleCRC("town/spring"));
            Assert.Equal("7d793037a0760186574b0282f2f435e7", list.GetAssetBundleHash("town/spring").ToString());
            // An unknown bundle name gives size 0 and does not throw.
            Assert.Equal(0, list.GetAssetBundleSize("missing"));

            var binary = new AssetVersionList();
            // Comparing the whole dictionary proves that decrypting and parsing the binary yields
            // every entry the CSV gave, with equal values.
            binary.LoadFromBinary(ResourceFile("AssetVersionList.bytes"));
            Assert.Equal(list.AssetBundleInfoDic, binary.AssetBundleInfoDic);
        }

        [Fact]
        public void ResourcesAreCachedUntilCleared()
        {
            // This first synchronous load fills the ResourceManager cache under the path
            // "PlayerData".
            var first = ResourceManager.Load<PlayerData>("PlayerData");
            Assert.NotNull(first);
            PlayerData async = null;
            // LoadAsync reports through its callback, and only once frames run. Run(0.1f) gives it
            // those frames.
            Start(ResourceManager.LoadAsync<PlayerData>("PlayerData", new GameObject("Owner"), data => async = data));
            Run(0.1f);
            // Same reference: the asynchronous load served the cached instance and did not load a
            // new one.
            Assert.Same(first, async);
            Assert.Same(first, ResourceManager.Load<PlayerData>("PlayerData"));
            // Clear empties the cache, so the next Load has to build a fresh object.
            ResourceManager.Clear();
            Assert.NotSame(first, ResourceManager.Load<PlayerData>("PlayerData"));
        }

        [Fact]
        public void FilesAreCreatedAppendedAndReadUnderTheDataPath()
        {
            // FileCreater paths are relative to Application.dataPath. Pointing it at
            // persistentDataPath keeps the written files in a writable folder.
            Application.dataPath = Application.persistentDataPath;
            FileCreater.Create("notes/memo.txt", "first");
            // APPEND adds to the existing file. Each write ends with a newline, giving
            // "first\nsecond\n".
            FileCreater.Create("notes/memo.txt", "second", FileCreater.WriteMode.APPEND);
            // Carriage returns are removed, so the check holds whichever line ending the writer
            // uses.
            Assert.Equal("first\nsecond\n", FileCreater.Read(Path.Combine(Application.dataPath, "notes/memo.txt")).Replace("\r", ""));
            // Called without a mode, Create replaces the file's contents instead of appending.
            FileCreater.Create("notes/memo.txt", "again");
            Assert.Equal("again\n", FileCreater.Read(Path.Combine(Application.dataPath, "notes/memo.txt")).Replace("\r", ""));
        }

        [Fact]
        public void HelperWaitsSortsAndRestoresSavedBytes()
        {
            bool acted = false;
            // WaitAction calls the action once the given seconds of game time have passed.
            Start(Helper.WaitAction(1f, () => acted = true));
            // 0.8 s is short of the 1 s wait. The next 0.4 s brings the total to 1.2 s, past it.
            Run(0.8f);
            Assert.False(acted);
            Run(0.4f);
            Assert.True(acted);

            var names = new List<string> { "pear", "apricot", "apple", "app" };
            // SortAsc puts a string before any longer one it is a prefix of, so "app" comes before
            // "apple".
            names.Sort(Helper.SortAsc);
            Assert.Equal(new[] { "app", "apple", "apricot", "pear" }, names);

            // Save data is UTF-8 bytes turned into Base64 and then encrypted. GetLoadByteData gets
            // the encrypted text plus the PlayerPrefs key that holds the Base64 length, and must
            // give back the original bytes.
            var saved = Convert.ToBase64String(Encoding.UTF8.GetBytes("セーブ"));
            PlayerPrefs.SetInt("saveLength", saved.Length);
            Assert.Equal("セーブ", Encoding.UTF8.GetString(Helper.GetLoadByteData(Encrypter.Encrypt(saved), "saveLength")));
        }

        /// <summary>
        /// Message type for the PackerObject test. Assigning Data unpacks into a new Memo and
        /// passes it to Update, which this override stores in received for the checks.
        /// </summary>
        public class Memo : PackerObject<Memo>
        {
            public int id;
            public string title;
            public long[] stamps;
            public Memo received;

            public override void Update(Memo data) { received = data; }
        }

        [Fact]
        public void PackerObjectPacksItselfAndUnpacksIntoUpdate()
        {
            // 5000000000 does not fit in an int, so the round trip shows that 64-bit array values
            // survive.
            var memo = new Memo { id = 7, title = "メモ", stamps = new long[] { 1, 5000000000 } };
            var copy = new Memo();
            // Reading memo.Data packs memo. Assigning it to copy unpacks it into a new object and
            // calls copy.Update, which is why the checks read copy.received and not copy's own
            // fields.
            copy.Data = memo.Data;
            Assert.Equal(7, copy.received.id);
            Assert.Equal("メモ", copy.received.title);
            Assert.Equal(memo.stamps, copy.received.stamps);
        }

        [Fact]
        public void HexTurnsIntoColour()
        {
            // Each hex pair is a channel in RGB order, divided by 255: 33 is 51 and 51/255 = 0.2;
            // 66 is 102 and 102/255 = 0.4; FF gives 1.
            var red = LHColor.ConvertColor("FF3366");
            Assert.Equal(0.2f, red.g, 2);
            Assert.Equal(0.4f, red.b, 2);
            Assert.True(red.r > 0.99f);
        }
    }

    public class AssetDownloadTests : Online
    {
        [Fact]
        public void DownloadRetriesThenAsksAndLoadsOnceTheServerAnswers()
        {
            // TimeLimit and RetryInterval are static. They are saved here and restored in finally
            // so later tests keep their own values.
            float limit = AssetBundleManager.TimeLimit, interval = AssetBundleManager.RetryInterval;
            // A 1 s limit with 0.2 s between attempts lets several requests go out before the
            // download gives up, which the Count > 1 check relies on.
            AssetBundleManager.TimeLimit = 1f;
            AssetBundleManager.RetryInterval = 0.2f;
            try
            {
                server.Maintenance = "メンテナンス中";
                var list = new AssetVersionList();
                bool done = false;
                // The download runs on PopupManager's host. Wrap sets done only after the download
                // coroutine has ended.
                PopupManager.Instance.StartCoroutine(Wrap(list.Download(server.Url + "assets/AssetVersionList"), () => done = true));
                // Popups write their text to the captured console, so the failure shows up as a
                // console line.
                Assert.True(RunUntil(() => console.ToString().Contains("popupText: データの読み込みに失敗しました")));
                Assert.True(server.Received.FindAll(path => path == "/assets/AssetVersionList").Count > 1);
                Assert.False(done);

                server.Maintenance = null;
                // The popup's button starts the download again. With maintenance cleared, that
                // request succeeds and the coroutine finishes.
                Press(PopupManager.Instance.button1_1);
                Assert.True(RunUntil(() => done));
                // A size read from the downloaded list shows that the server's reply was parsed.
                Assert.Equal(40960, list.GetAssetBundleSize("town/spring"));
            }
            finally
            {
                AssetBundleManager.TimeLimit = limit;
                AssetBundleManager.RetryInterval = interval;
            }
        }

        /// <summary>
        /// Yielding an IEnumerator in a Unity coroutine runs it as a nested coroutine to its end,
        /// so done runs only after routine completes.
        /// </summary>
        static IEnumerator Wrap(IEnumerator routine, Action done)
        {
            yield return routine;
            done();
        }
    }

    public class LegacyNetworkTests : Online
    {
        /// <summary>
        /// Runs the request coroutine until it ends and returns the command's Error. Error is null
        /// when the request succeeded.
        /// </summary>
        NetworkError Send(NwCmdBase cmd)
        {
            bool done = false;
            PopupManager.Instance.StartCoroutine(Then(NwRequest.Request(cmd), () => done = true));
            Assert.True(RunUntil(() => done));
            return cmd.Error;
        }

        static IEnumerator Then(IEnumerator routine, Action done)
        {
            yield return routine;
            done();
        }

        public override void Dispose()
        {
            // SetParse changes a global setting. Putting the JSON parser back keeps a test that
            // switched to MessagePack from changing the parser for the next one.
            NetworkSetting.SetParse("Json.NwParse");
            base.Dispose();
        }

        [Fact]
        public void SampleIsSentWithItsHashedHeadersAndItsJsonReplyParsed()
        {
            var cmd = new NwCmdSample();
            cmd.Data.InParam.sample_id = 3;
            cmd.Data.InParam.item_id = 5;
            NwDataSample.OutParameter got = null;
            // SucceededEvent gets the parsed OutParameter, and only on success.
            cmd.Data.SucceededEvent = data => got = data;

            Assert.Null(Send(cmd));
            Assert.True(cmd.IsFinished());
            // The reply echoes sample_id and item_id back as _00 and _01.
            Assert.Equal(3, got._00);
            Assert.Equal(5, got._01);
            var headers = server.SampleHeaders;
            // hkeys names, in this order, the headers and then the parameters that fed the hash.
            // The hash sent must equal the one GetHash computes locally.
            Assert.Equal("uid,cver,atime,device,User-Agent,apstage,sid,item_id,sample_id", headers["hkeys"]);
            Assert.Equal(cmd.GetHash(), headers["hash"]);
            // The sent hash is 64 characters long.
            Assert.Equal(64, headers["hash"].Length);
            Assert.Equal("dev", headers["apstage"]);
            Assert.NotEmpty(headers["atime"]);
        }

        [Fact]
        public void Sample2ReplyParsesFromMsgPack()
        {
            // Dispose brings back the JSON parser after this switch.
            NetworkSetting.SetParse("MsgPack.NwParse");
            var cmd = new NwCmdSample2();
            // Sample2 sends its ids as strings, but the reply holds them as numbers, so 8 and 21
            // come back as ints.
            cmd.Data.InParam.sample_id = "8";
            cmd.Data.InParam.item_id = "21";
            cmd.Data.InParam.items = new List<string> { "herb", "antidote" };
            NwDataSample2.OutParameter got = null;
            cmd.Data.SucceededEvent = data => got = data;

            Assert.Null(Send(cmd));
            Assert.Equal(8, got._00);
            Assert.Equal(21, got.items.item_id);
            // item_num counts the two names sent, and item_name joins them with commas.
            Assert.Equal(2, got.items.item_num);
            Assert.Equal("herb,antidote", got.items.item_name);
        }

        [Fact]
        public void AReplyOfTheWrongShapeIsAParseError()
        {
            // sample_id "abc" comes back as text where the reply holds a number
            foreach (var parse in new[] { "Json.NwParse", "MsgPack.NwParse" })
            {
                // The same bad reply goes through each parser in turn, and both must fail the same
                // way.
                NetworkSetting.SetParse(parse);
                var cmd = new NwCmdSample2();
                cmd.Data.InParam.sample_id = "abc";
                cmd.Data.InParam.items = new List<string>();
                bool succeeded = false;
                cmd.Data.SucceededEvent = data => succeeded = true;
                var error = Send(cmd);
                // The failure is a client-side ParseError. The command is marked as errored, and
                // SucceededEvent never fires.
                Assert.Equal(NetworkError.ClientType.ParseError, error.Client);
                Assert.True(cmd.IsError);
                Assert.False(succeeded);
            }
        }
    }

    public class LegacyParseTests
    {
        public class Numbers
        {
            public int fromUnsigned;
            public int fromText;
            public int fromNil;
            public long big;
            public string name;
        }

        /// <summary>
        /// The map goes under "data", the shape Result&lt;T&gt; reads. It is serialized as object
        /// so that each value keeps its own wire type: uint as unsigned, string as text, null as
        /// nil.
        /// </summary>
        static byte[] Pack(Dictionary<string, object> map) { return MessagePackSerializer.Serialize<object>(new Dictionary<string, object> { { "data", map } }); }

        static NwParseBase.Result<Numbers> Unpack(Dictionary<string, object> map)
        {
            return new MsgPack.ObjectUnpacker().Unpack<NwParseBase.Result<Numbers>>(Pack(map));
        }

        [Fact]
        public void IntsComeFromUnsignedTextAndNilAndLongsFromSigned64()
        {
            // An int field takes an unsigned integer, a numeric string or nil (which reads as 0).
            // A long field takes a signed 64-bit value.
            var got = Unpack(new Dictionary<string, object> { { "fromUnsigned", 200u }, { "fromText", "42" }, { "fromNil", null }, { "big", 5000000000L }, { "name", "x" } }).data;
            Assert.Equal(200, got.fromUnsigned);
            Assert.Equal(42, got.fromText);
            Assert.Equal(0, got.fromNil);
            Assert.Equal(5000000000L, got.big);
            Assert.Equal("x", got.name);
        }

        [Fact]
        public void ALongSentUnsignedIsReadAndAsTextStopsTheUnpack()
        {
            Assert.Equal(300L, Unpack(new Dictionary<string, object> { { "big", 300u }, { "name", "x" } }).data.big);
            // A long field does not turn text into a number: unpacking throws
            // NotSupportedException, unlike the int case above.
            Assert.Throws<NotSupportedException>(() => Unpack(new Dictionary<string, object> { { "big", "300" }, { "name", "x" } }));
        }

        [Fact]
        public void AnUnknownKeyFailsTheWholeObject()
        {
            // A key with no matching field makes the unpacker throw FormatException.
            // NwParse.ToObject gives null for the same bytes and does not throw.
            Assert.Throws<FormatException>(() => Unpack(new Dictionary<string, object> { { "other", 1 } }));
            Assert.Null(new MsgPack.NwParse().ToObject<NwParseBase.Result<Numbers>>(Pack(new Dictionary<string, object> { { "other", 1 } })));
        }

        [Fact]
        public void AResultCodeGoesToTheErrorParseWithTheMessage()
        {
            // Under the JSON parser a non-empty Result such as "12" is a server error. The result
            // becomes Code, and the data string becomes Message.
            var json = NetworkSetting.Parse.Parse(new NwCmdSample(), new HttpResponse { Result = "12", Text = "{\"data\":\"売り切れ\"}" });
            Assert.Equal(NetworkError.ErrorType.Server, json.Type);
            Assert.Equal("12", json.Code);
            Assert.Equal("売り切れ", json.Message);

            // MsgPack takes only an empty result as success: null goes to the error parse too
            NetworkSetting.SetParse("MsgPack.NwParse");
            try
            {
                var bytes = MessagePackSerializer.Serialize<object>(new Dictionary<string, object> { { "data", "停止中" } });
                Assert.Equal("停止中", NetworkSetting.Parse.Parse(new NwCmdSample(), new HttpResponse { Result = null, Bytes = bytes }).Message);
            }
            finally
            {
                // Put back in finally, since SetParse is global and a failed assertion would
                // otherwise leave MessagePack in place.
                NetworkSetting.SetParse("Json.NwParse");
            }
            // The JSON parser treats a null result as success, so Parse returns null, meaning no
            // error.
            Assert.Null(new Json.NwParse().Parse(new NwCmdSample(), new HttpResponse { Result = null, Text = "{\"data\":{\"_00\":1,\"_01\":2}}" }));
        }
    }
}
