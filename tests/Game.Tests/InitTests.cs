/*
 * These tests drive the start-up scenes through their screen handlers, the way a player taps. They
 * cover renaming, changing the avatar's looks, the first download with its quiz, the loading tips
 * and the server's refusals. Helpers load a scene, run frames until it is active and find each
 * screen by type. Buttons are pressed in order, so each step relies on the screen the previous
 * press opened. Results are checked on both sides: in the client's GameData and in the server's
 * stored name, looks, tickets and list of received API paths.
 */
using System.IO;
using System.Linq;
using Circle;
using Circle.Common;
using Circle.Common.SCWeb;
using Circle.Data;
using Circle.Init;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The start-up screens: name and avatar change, the first download with its quiz, the loading tips.</summary>
    public class InitTests : Online
    {
        /// <summary>
        /// Reads the live GameData on every access.
        /// </summary>
        static GameData Data { get { return GameManager.Instance.GameData; } }

        /// <summary>
        /// Finds the live instance of a screen type, or null when that screen is not open.
        /// </summary>
        static T Screen<T>() where T : Object { return Object.FindObjectOfType<T>(); }

        /// <summary>
        /// Reads the TextMeshPro text on the object; an object without that component throws.
        /// </summary>
        static string Text(GameObject go) { return go.GetComponent<TextMeshProUGUI>().text; }

        static void Load(string scene)
        {
            SceneManager.LoadScene(scene);
            // Waits up to ten seconds of game time for the scene to become active, then runs 0.2 s
            // more so its screens have time to set up.
            Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == scene));
            Run(0.2f);
        }

        /// <summary>
        /// True once the Status scene is active within the default ten seconds.
        /// </summary>
        static bool AtStatus() { return RunUntil(() => SceneManager.GetActiveScene().name == "Status"); }

        static void Rename(string name)
        {
            Load("ChangeName");
            // Types the name and then confirms twice; each step finds the screen the previous one
            // opened.
            Screen<InputUserName>().OnEndEdit(name);
            Screen<InputUserName>().OnClickOK();
            Screen<InputUserNameConfirm>().OnClickOK();
        }

        [Fact]
        public void ANewNameIsSentAndKeptAndAnEmptyOneCancels()
        {
            Rename("ヨシヒコ");
            Assert.True(AtStatus());
            Assert.Equal("ヨシヒコ", Data.playerName);
            Assert.Equal("ヨシヒコ", server.UserName);

            // A declined confirm asks again with the name; an empty name goes back without a request.
            Load("ChangeName");
            Assert.Equal("ヨシヒコ", Text(Screen<InputUserName>().nameField.gameObject));
            Screen<InputUserName>().OnEndEdit("ダンジョー");
            Screen<InputUserName>().OnClickOK();
            Screen<InputUserNameConfirm>().OnClickBack();
            Assert.Equal("ダンジョー", Text(Screen<InputUserName>().nameField.gameObject));
            Screen<InputUserName>().OnClickBack();
            Assert.True(AtStatus());
            // Only the first rename reached the server; the declined confirm and the empty name
            // sent nothing.
            Assert.Equal(1, server.Received.Count(api => api == "/verified/register/name/set"));
        }

        [Fact]
        public void WithinTheRenameLimitTheCautionShowsAndTheServersRefusalIsShown()
        {
            // The server refuses a second rename within its limit: the error shows and the name stays.
            Rename("ヨシヒコ");
            Assert.True(AtStatus());
            Rename("メレブ");
            // The refusal shows as a popup titled with the error prefix followed by the server's
            // code.
            Assert.True(RunUntil(() => Text(PopupManager.Instance.popupTitle) == "エラー:" + GameServer.Server.NameChangeLimited));
            Press(PopupManager.Instance.button1_1);
            Assert.True(AtStatus());
            Assert.Equal("ヨシヒコ", Data.playerName);

            // Once the client knows the limit, only the caution shows.
            Send(Manager.AvatarGet);
            Assert.True(Data.limitChangeNameUnixtime > GameData.GetUnixtimeNow());
            Load("ChangeName");
            Assert.Contains("変更できません", Text(Screen<CantChangeUserName>().message.gameObject));
            Screen<CantChangeUserName>().OnClickOK();
            Assert.True(AtStatus());
            // The caution path sends no request, so the count stays at the two renames tried.
            Assert.Equal(2, server.Received.Count(api => api == "/verified/register/name/set"));
        }

        static void ChangeLooks(int choice)
        {
            // The flag sends ChangeName into the avatar flow instead of name entry.
            GameManager.Instance.IsChangeAvatar = true;
            Load("ChangeName");
            // In these tests, choice 2 leads to the face screen and choice 1 to the gender screen.
            Screen<InputChangeAvatarNow>().OnClickSelect(choice);
        }

        static void WalkToConfirm()
        {
            // Passes face skin and eyes as they are, sets hair colour 4 and then confirms with
            // option 1.
            Screen<InputChangeAvatarFaceSkin>().OnClickOK();
            Screen<InputChangeAvatarFaceEye>().OnClickOK();
            Screen<InputChangeAvatarHair>().OnClickHairColor(4);
            Screen<InputChangeAvatarHair>().OnClickOK();
            Screen<InputChangeAvatarConfirm>().OnClickSelect(1);
        }

        [Fact]
        public void NewLooksAreSentWithATicketAndReadBack()
        {
            ChangeLooks(2);
            Screen<InputChangeAvatarFaceSkin>().OnClickFaceType(3);
            WalkToConfirm();
            Assert.True(AtStatus());
            // The last two requests must be the change followed by a read-back of the avatar.
            Assert.Equal(new[] { "/verified/avatar/change", "/verified/avatar/get" }, server.Received.Skip(server.Received.Count - 2));
            // The change used up the server's ticket, leaving none.
            Assert.Equal(0, server.AvatarChangeTickets);
            Assert.Equal(new[] { 3, 4 }, new[] { server.AvatarLooks["face_type"], server.AvatarLooks["hair_color"] });
            // Face 3 and hair 4 appear on the server and in both client copies after the
            // read-back.
            Assert.Equal(new[] { 3, 4, 3, 4 }, new[] { Data.avatarData.faceType, Data.avatarData.hairColor, Data.myAvatarData.parts.faceType, Data.myAvatarData.parts.hairColor });
        }

        [Fact]
        public void CancelRestoresAGenderChangeIsFreeAndAServerErrorKeepsTheLocalLooks()
        {
            // Cancelling the face screen puts back what was edited and asks again.
            ChangeLooks(2);
            Screen<InputChangeAvatarFaceSkin>().OnClickFaceType(5);
            Screen<InputChangeAvatarFaceSkin>().OnClickBack();
            // Backing out restores face type 1, the value from before the edit.
            Assert.Equal(1, Data.avatarData.faceType);
            Screen<InputChangeAvatarNow>().OnClickBack();
            Assert.True(AtStatus());

            // A gender change goes through ChangeGender, with no ticket.
            ChangeLooks(1);
            Screen<InputRechangeAvatarGender>().OnClickSelect(1);
            WalkToConfirm();
            Assert.True(AtStatus());
            Assert.Contains("/verified/avatar/gender/change", server.Received);
            // Gender 2 is on the server and in both client copies, while the ticket count stays at
            // 1.
            Assert.Equal(new[] { 2, 2, 2, 1 }, new[] { server.AvatarLooks["gender"], Data.avatarData.gender, Data.myAvatarData.parts.gender, server.AvatarChangeTickets });

            // With no ticket the server refuses: the error shows and nothing local changes.
            server.AvatarChangeTickets = 0;
            ChangeLooks(2);
            Screen<InputChangeAvatarFaceSkin>().OnClickFaceType(2);
            WalkToConfirm();
            Assert.True(RunUntil(() => Text(PopupManager.Instance.popupTitle) == "エラー:ShortageValue"));
            // Both client copies keep face type 1 after the refusal.
            Assert.Equal(new[] { 1, 1 }, new[] { Data.avatarData.faceType, Data.myAvatarData.parts.faceType });
            Press(PopupManager.Instance.button1_1);
            Assert.True(AtStatus());
            Run(1f);
            // After the popup closes, the last request is still the change, so no read-back
            // follows a refusal.
            Assert.Equal("/verified/avatar/change", server.Received.Last());

            // Looks left as they are send nothing.
            server.AvatarChangeTickets = 1;
            ChangeLooks(2);
            WalkToConfirm();
            // With the looks unchanged, the popup reports that no ticket was used, and the
            // server's count stays at 1.
            Assert.True(RunUntil(() => Text(PopupManager.Instance.popupText).Contains("チケットを消費しませんでした")));
            Assert.Equal(1, server.AvatarChangeTickets);
        }

        [Fact]
        public void TheFirstDownloadAsksWithItsSizeStartsTheTutorialAndShowsTheQuiz()
        {
            var bytes = Directory.GetFiles(Path.Combine(Resources.Root, "masterdata")).Sum(f => new FileInfo(f).Length);
            // The size the asset bundle manager reports must equal the summed bytes of the
            // masterdata files.
            Assert.Equal(bytes, GameManager.Instance.GetComponent<AssetBundleManager>().GetAssetBundleSize(new[] { "masterdata" }));
            Load("DownloadQuiz");
            Assert.True(RunUntil(() => Text(PopupManager.Instance.popupText).Contains("約0.1MB")));

            // No explains, then asks again.
            Press(PopupManager.Instance.button2_2);
            Assert.True(RunUntil(() => Text(PopupManager.Instance.popupText).StartsWith("通信状況")));
            Press(PopupManager.Instance.button1_1);
            Assert.True(RunUntil(() => Text(PopupManager.Instance.popupText).Contains("約0.1MB")));
            // Accepting the second time starts the download.
            Press(PopupManager.Instance.button2_1);

            var sequence = Screen<DownloadQuiz>().quizSequence;
            Assert.True(RunUntil(() => Text(sequence.endText.gameObject) != ""));
            // The tutorial start is recorded once, and setting the progress is the last request
            // sent.
            Assert.Equal(new[] { 1 }, server.TutorialStarts);
            Assert.Equal("/verified/tutorial/progress/set", server.Received.Last());
            Assert.True(Data.progress[Progress.N_Gacha]);
            Assert.Equal("ダウンロード中 100%", Text(Screen<ShowProgressBar>().progressText.gameObject));
            Assert.Empty(GameManager.Instance.GetComponent<AssetBundleManager>().GetNoCachedAssetBundles(new[] { "masterdata" }));
            // Once the end text is set, the quiz sequence must open within four seconds, and its
            // first question starts with "Q1. ".
            Assert.True(RunUntil(() => sequence.gameObject.activeSelf, 4f));
            Run(0.1f);
            Assert.StartsWith("Q1. ", Text(sequence.questionText.gameObject));
        }

        [Fact]
        public void LoadingTipsShowTheRowsInTurnUntilStopped()
        {
            var tips = PopupManager.Instance.tipsPanel;
            // Each CSV row is split into title and body; the body marks line breaks with "<r>".
            var rows = File.ReadAllLines(Path.Combine(Resources.Root, "masterdata", "mst_tips.csv")).Select(l => l.Split(',')).ToList();
            PopupManager.ShowSceneLoading(true);
            Assert.True(RunUntil(() => Text(tips.title) != ""));
            var first = rows.Single(r => r[0] == Text(tips.title));
            Assert.Equal(first[1].Replace("<r>", "\n"), Text(tips.text));
            // A different tip must follow within five seconds.
            Assert.True(RunUntil(() => Text(tips.title) != first[0], 5f));

            PopupManager.ShowSceneLoading(false);
            var last = Text(tips.title);
            // After loading stops, nine seconds pass with no change of title.
            Run(9f);
            Assert.Equal(last, Text(tips.title));
        }

        [Fact]
        public void AShortTipsRowShowsTheErrorText()
        {
            var root = Resources.Root;
            // Points the resources at a new temporary folder so that only the tips file written
            // below is read.
            Resources.Root = Path.Combine(Path.GetTempPath(), "tips-" + System.Guid.NewGuid().ToString("N"));
            try
            {
                Directory.CreateDirectory(Path.Combine(Resources.Root, "masterdata"));
                // The one row written is shorter than the tips reader accepts, so the panel shows
                // the error title and names row 1.
                File.WriteAllText(Path.Combine(Resources.Root, "masterdata", "mst_tips.csv"), "題,本文だけ\n");
                PopupManager.ShowSceneLoading(true);
                Assert.True(RunUntil(() => Text(PopupManager.Instance.tipsPanel.title) != ""));
                Assert.Equal("エラー", Text(PopupManager.Instance.tipsPanel.title));
                Assert.Equal("マスターデータの不備\n1行目", Text(PopupManager.Instance.tipsPanel.text));
            }
            finally
            {
                // Restoring the root in finally keeps later tests on the real data even if an
                // assertion fails.
                Resources.Root = root;
            }
        }

        [Fact]
        public void TheServerRefusesWhatItCannotServeWithAnErrorCode()
        {
            // An unknown shop id gives WebError, and the popup names that id.
            Assert.Equal(NetworkSCWebError.WebError, Send(cb => Manager.ShopBuy(999, cb)).ErrorCode);
            Assert.Equal("存在しないデータです (id 999)", Text(PopupManager.Instance.popupText));
            // With no game money, unit growth and facility level-up both fail with ShortageValue.
            server.GameMoney = 0;
            Assert.Equal(NetworkSCWebError.ShortageValue, Send(cb => Manager.UnitGrow(1, 1, 0, cb)).ErrorCode);
            Assert.Equal(NetworkSCWebError.ShortageValue, Send(cb => Manager.FacilityLevelUp(1, cb)).ErrorCode);
            // The first ticket use succeeds; the second finds too few tickets left.
            Send(Manager.QuestTicketUse);
            Assert.Equal(NetworkSCWebError.ShortageValue, Send(Manager.QuestTicketUse).ErrorCode);
            server.Raids.Clear();
            // With no raids on the server, asking for help fails as WebError.
            Assert.Equal(NetworkSCWebError.WebError, Send(Manager.RaidHelp).ErrorCode);
        }
    }
}
