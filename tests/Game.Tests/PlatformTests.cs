/*
 * Tests platform-facing features of the logged-in client. These are in-app billing through
 * PaymentManager, local notifications scheduled from stamina, deep-link invites across scenes, SNS
 * share addresses, and device facts. Billing results go into one list in callback order, so each
 * test can check what fired and in what sequence. Opened URLs and popup text are read from the
 * console that Online captures. Some tests change shared state, such as save flags and stored
 * invite data, and their Dispose overrides put it back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Circle;
using Circle.Common;
using Circle.Data;
using LH.DeepLink;
using Payment;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class BillingTests : Online
    {
        /// <summary>
        /// Every callback appends one line, so the order of billing events can be checked as a
        /// list.
        /// </summary>
        readonly List<string> results = new List<string>();

        /// <summary>
        /// The billing class's state is static. Resetting it stops a purchase paid in one test from
        /// showing up in another.
        /// </summary>
        public BillingTests() { Prime31.GoogleIAB.Reset(); }

        PaymentManager Init()
        {
            var payment = PaymentManager.Instance;
            // The init result arrives later, so frames run until the first entry appears.
            payment.Init(ok => results.Add("init " + ok));
            Assert.True(RunUntil(() => results.Count > 0));
            // A null product is recorded as "?" so the entry is still readable.
            payment.SetPurchaseCallback(product => results.Add("paid " + (product == null ? "?" : product.productId)), error => results.Add("failed " + error));
            return payment;
        }

        [Fact]
        public void InitListsTheServersProductsByCountAndAPurchaseFailsUnpaid()
        {
            var payment = Init();
            Assert.Equal("init True", results[0]);
            Assert.Contains("/verified/deposit/product/get", server.Received);
            // Product ids and amounts come from the server's product list, in its order.
            Assert.Equal(new[] { "jewel_120", "jewel_600", "jewel_1200" }, payment.Products.Select(p => p.productId));
            Assert.Equal(new[] { 120, 600, 1200 }, payment.Products.Select(p => p.num));

            // Nothing was paid in the billing class, so this purchase fails.
            payment.Purchase("jewel_600", "¥600");
            Assert.Equal("failed PurchaseFailed", results.Last());
            Assert.Equal("jewel_600", payment.ProductId);
            Assert.False(payment.IsResumeTransactions);

            // Nothing was bought, so nothing is consumed.
            payment.SetConsumeCallback(() => results.Add("consumed"), () => results.Add("not consumed"));
            // CurrentConsume reports "not consumed" because there is no paid purchase to consume.
            payment.CurrentConsume();
            Assert.Equal("not consumed", results.Last());
        }

        [Fact]
        public void APaidPurchaseLeftUnconsumedIsResumedAndConsumedAfterARestart()
        {
            var payment = Init();
            // Pay marks the product as paid, so the Purchase below succeeds.
            Prime31.GoogleIAB.Pay("jewel_120");
            payment.Purchase("jewel_120", "¥120");
            Assert.Equal("paid jewel_120", results.Last());
            // Paid but not yet consumed: the resume flag is set and IsConsume is still false.
            Assert.True(payment.IsResumeTransactions);
            Assert.False(payment.IsConsume);

            // The app is killed before the receipt is handled; the next start finds the purchase.
            Engine.Reset();
            Player.Program.Start();
            // Splitting on the login line gives more than 2 pieces once a second login has
            // finished after the restart.
            Assert.True(RunUntil(() => console.ToString().Split(new[] { "[login] register finish" }, StringSplitOptions.None).Length > 2, 30f));
            results.Clear();
            payment = Init();
            Assert.True(payment.IsResumeTransactions);
            // The purchase left from before the restart is listed as unused, and
            // ConsumeUnusedProducts consumes it.
            Assert.Equal(new[] { "jewel_120" }, payment.unusedPurchaseData.Select(p => p.productId));
            payment.ConsumeUnusedProducts(() => results.Add("consumed"), () => results.Add("not consumed"));
            Assert.Equal("consumed", results.Last());
            Assert.True(payment.IsConsume);
        }

        [Fact]
        public void NoTypedCallReportsAPurchaseOrAConsumeAsDone()
        {
            var payment = Init();
            payment.SetConsumeCallback(() => results.Add("consumed"), () => results.Add("not consumed"));
            // Each of the calls below throws InvalidOperationException and adds nothing to
            // results. The list then holds only the init and the purchase failure.
            Player.Program.Run("call PaymentManager.Purchase jewel_600 ¥600");
            foreach (var line in new[] { "call PaymentManager.Success", "call PaymentManager.OnOnConsumeSuccess null", "call Prime31.GoogleIABEventListener.SendMessage SavePurchaseSuccess" })
                Assert.Throws<InvalidOperationException>(() => Player.Program.Run(line));
            Assert.Equal(new[] { "init True", "failed PurchaseFailed" }, results);
            Assert.Equal("jewel_600", payment.ProductId);
        }

        [Fact]
        public void ASuspendedPurchaseTimesOutAfterTenSeconds()
        {
            var payment = Init();
            // A SuspendResume error is held back. At 9 s only the init entry exists, and by 10.5 s
            // the failure has been reported.
            payment.Error(PaymentManager.ErrorType.SuspendResume);
            Run(9f);
            Assert.Single(results);
            Run(1.5f);
            Assert.Equal("failed SuspendResume", results.Last());
        }
    }

    public class NotificationTests : Online
    {
        /// <summary>
        /// Shared save data. Dispose turns both push flags back on.
        /// </summary>
        static UserSaveData save { get { return UserDataLoader.SaveData; } }

        [Fact]
        public void QuestRepliesUploadTheTokenOnceAndScheduleStaminaAlertsUntilFull()
        {
            // Each scheduled notification is shown as id:seconds so whole lists can be compared.
            Func<IEnumerable<string>> scheduled = () => UTNotifications.Manager.Instance.Scheduled.Select(n => n.Id + ":" + n.TriggerInSeconds);

            // The event stamina is loaded full: it gets no alert.
            Send(Manager.EventRefresh);
            Send(Manager.QuestRefresh);
            // The quest refresh leads to the push token being stored. Frames run until PlayerPrefs
            // holds it.
            Assert.True(RunUntil(() => PlayerPrefs.GetString("pushtoken", "") != ""));
            Assert.Equal(server.PushToken, PlayerPrefs.GetString("pushtoken", ""));
            Assert.Equal(server.PushToken, GameData.pushToken);
            // 20 points short at 180 s a point
            Assert.Equal(new[] { "1001:3600" }, scheduled());

            // A full-power raid attack spends all 5 event stamina points, at 1800 s a point.
            Send(cb => Manager.RaidAttack(server.UserId, 1, 1, 0, 0, cb));
            // 1002 is 5 points at 1800 s each, which is 9000 s.
            Send(Manager.EventRefresh);
            Send(Manager.QuestRefresh);
            Run(0.5f);
            Assert.Equal(new[] { "1001:3600", "1002:9000" }, scheduled());
            // The token is sent to the server once, even over several refreshes.
            Assert.Equal(1, server.Received.Count(api => api == "/verified/push/token/set"));

            // No alert that the save data turns off.
            save.IsPushEventLife = false;
            // With IsPushEventLife off, only 1001 stays scheduled. With IsPushLife also off,
            // nothing is scheduled.
            Send(Manager.QuestRefresh);
            Assert.Equal(new[] { "1001:3600" }, scheduled());
            save.IsPushLife = false;
            Send(Manager.QuestRefresh);
            Assert.Empty(scheduled());
        }

        public override void Dispose()
        {
            // Puts back the flags the test turned off, since the save data outlives the test.
            save.IsPushLife = true;
            save.IsPushEventLife = true;
            base.Dispose();
        }
    }

    public class DeepLinkTests : Online
    {
        static PopupManager Popup { get { return PopupManager.Instance; } }

        /// <summary>
        /// Waits for any earlier invite popup to close, receives an invite URL with the given pass,
        /// then waits until the Yes button can be pressed.
        /// </summary>
        void Invite(int pass)
        {
            Assert.True(RunUntil(() => !DeepLinkPopupManager.Instance.IsOpen));
            DeepLinkManager.ReceiveUrl("quizrpg://invite?user_id=2000&pass=" + pass);
            Assert.True(RunUntil(() => DeepLinkPopupManager.Instance.IsOpen && Popup.button2_1.interactable));
        }

        [Fact]
        public void AnInviteIsNoticedElsewhereThenAskedInTheTitle()
        {
            // This sets Scenario115 progress without unlocking the town.
            Send(cb => Manager.ProgressSet(Progress.N_Scenario115, cb));
            SceneManager.LoadScene("Utilities");
            Run(0.5f);
            // An invite received outside the title shows a notice that closes on its own within 5
            // s.
            DeepLinkManager.ReceiveUrl("quizrpg://invite?user_id=2000&pass=1234");
            Run(0.5f);
            Assert.True(DeepLinkNotice.Instance.IsOpen);
            Assert.Contains("popupText: まだSNSマルチプレイできる状態ではありません。", console.ToString());
            Run(5f);
            Assert.False(DeepLinkNotice.Instance.IsOpen);

            // In the title it asks; Yes before the town is unlocked warns and drops the invite.
            SceneManager.LoadScene("Title");
            // The invite received earlier is kept and asked about once the title loads.
            Assert.True(RunUntil(() => DeepLinkPopupManager.Instance.IsOpen));
            Press(Popup.button2_1);
            Assert.True(RunUntil(() => console.ToString().Contains("popupTitle: SNSマルチプレイはまだできません")));
            // schemeUserId back at 0 means the invite was dropped.
            Assert.Equal(0, GameData.schemeUserId);
            Press(Popup.button1_1);

            // No drops it too.
            Invite(5678);
            Press(Popup.button2_2);
            Assert.True(RunUntil(() => !DeepLinkPopupManager.Instance.IsOpen));
            Assert.Equal(0, GameData.schemePass);

            // Yes with the town unlocked goes to the inviter's multiplay.
            Send(cb => Manager.ProgressSet(Progress.N_TownUnlock, cb));
            Invite(9999);
            Press(Popup.button2_1);
            Assert.True(RunUntil(() => server.Received.Contains("/verified/photon/access_point/get")));
            Assert.Equal(9999, GameData.schemePass);
        }

        [Fact]
        public void SharingOpensTheLineMailAndTwitterAddresses()
        {
            // Each Post call opens a URL, which is logged as [open-url]. "@" in the text becomes a
            // line break, and each part is escaped with Uri.EscapeDataString. The mail subject
            // goes in its own parameter, and the tweet text ends with a line break.
            PostSNS.PostLINE("お誘い", "一緒に遊ぼう@ID 2000");
            PostSNS.PostMail("お誘い", "一緒に遊ぼう@ID 2000");
            PostSNS.PostTwitter("お誘い", "一緒に遊ぼう");
            var text = console.ToString();
            Assert.Contains("[open-url] http://line.me/R/msg/text/?" + Uri.EscapeDataString("お誘い\n一緒に遊ぼう\nID 2000"), text);
            Assert.Contains("[open-url] mailto:?subject=" + Uri.EscapeDataString("お誘い") + "&body=" + Uri.EscapeDataString("一緒に遊ぼう\nID 2000"), text);
            Assert.Contains("[open-url] http://twitter.com/intent/tweet?text=" + Uri.EscapeDataString("お誘い\n一緒に遊ぼう\n"), text);
        }

        public override void Dispose()
        {
            // Clears stored invite data so a pending invite does not reach the next test.
            DeepLinkPopupHelper.ClearAllScheme();
            base.Dispose();
        }
    }

    /// <summary>
    /// Derives from Frames only, so no server or login is involved.
    /// </summary>
    public class DeviceTests : Frames
    {
        [Fact]
        public void TheDeviceReportsThisDesktopsBatteryStorageAndName()
        {
            Player.Program.Start();
            Run(0.2f);
            var battery = UnityEngine.Object.FindObjectOfType<BatteryManager>();
            // The desktop build reports level 100 and status 5.
            Assert.Equal(100, battery.GetBatteryLevel());
            Assert.Equal(5, battery.GetBatteryStatus());
            var path = Path.GetFullPath(Application.temporaryCachePath);
            // Expected free space is that of the drive whose root is the longest prefix of the
            // cache path, in MB (1048576 bytes). The ±64 MB range allows for other writes made
            // meanwhile.
            var free = DriveInfo.GetDrives().Where(d => path.StartsWith(d.RootDirectory.FullName)).OrderBy(d => -d.RootDirectory.FullName.Length).First().AvailableFreeSpace / 1048576.0;
            Assert.InRange(AvailableStorage.GetSpaceFreeMB(), free - 64, free + 64);
            // With no device model known, the name is "UnknownDevice".
            Assert.Equal("UnknownDevice", DeviceChecker.DeviceName);
        }
    }
}
