/*
 * Holds the Online base class and the log-in and SCWeb error tests built on it. Online starts the
 * local game server, captures console output, boots the player program against the server's URL,
 * and waits for the login log line, so each test begins registered. Console capture matters
 * because popups, scene loads and opened URLs write their text there, and tests watch for it. Send
 * passes a completion callback to a manager method and runs frames until it fires. Press waits
 * until a button could really be tapped. Dispose puts back the console, the server URL and network
 * reachability, then stops the server.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Circle.Common;
using Circle.Common.SCWeb;
using Circle.Data;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The game booted by the start, logged in to the game server stand-in.</summary>
    public abstract class Online : Frames
    {
        /// <summary>
        /// Each test instance gets its own server, which Dispose stops.
        /// </summary>
        protected readonly GameServer.Server server = new GameServer.Server();
        protected readonly StringWriter console = new StringWriter();
        /// <summary>
        /// Kept so Dispose can restore the real console.
        /// </summary>
        readonly TextWriter before = Console.Out;

        protected Online()
        {
            // Output is redirected before anything starts, so the login lines land in console.
            Console.SetOut(console);
            server.Start();
            // Start logs in against ServerUrl, so the URL must be set first.
            Player.Program.ServerUrl = server.Url;
            Player.Program.Start();
            // Login takes many frames, so up to 30 s of game time is allowed.
            Assert.True(RunUntil(() => console.ToString().Contains("[login] register finish"), 30f));
        }

        protected static NetworkSCWebManager Manager { get { return NetworkSCWebManager.Instance; } }

        /// <summary>Sends a command through the manager and runs frames until its callback.</summary>
        protected static NwSCWebRequestBase Send(Action<NetworkSCWebManager.CompletedSCWebDelegate> send, float seconds = 10f)
        {
            NwSCWebRequestBase done = null;
            // The callback keeps the finished request. If it never fires within the time given,
            // done stays null and the assert fails.
            send(request => done = request);
            Assert.True(RunUntil(() => done != null, seconds));
            return done;
        }

        /// <summary>Taps a button once it takes taps, as a person would.</summary>
        protected static void Press(UnityEngine.UI.Button button)
        {
            // Waiting for the button to be active, enabled and interactable keeps the test from
            // tapping it earlier than a person could.
            Assert.True(RunUntil(() => button.isActiveAndEnabled && button.interactable));
            button.onClick.Invoke();
        }

        public override void Dispose()
        {
            Console.SetOut(before);
            Player.Program.ServerUrl = null;
            // Tests that cut the network would otherwise leave the next test offline.
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            server.Dispose();
            base.Dispose();
        }
    }

    public class LogInTests : Online
    {
        [Fact]
        public void StartLogsInWithTheBridgeKeyThenFinishesRegistration()
        {
            var auth = NetworkSCWebSetting.Instance.Auth;
            // The shared key from the bridge login is 16 long.
            Assert.Equal(16, auth.SharedSecurityKey.Length);
            Assert.NotEmpty(auth.NativeSessionId);
            // Exactly two requests went out, in this order: the bridge login, then registration
            // finish.
            Assert.Equal(new[] { "bridge:player gzip", "/verified/register/finish" }, server.Received);
            Assert.Contains("[login] register finish: NoError", console.ToString());

            // The next request goes out encrypted with the same key and parses.
            Assert.Equal(NetworkSCWebError.NoError, Send(Manager.Finish).ErrorCode);
        }
    }

    public class ErrorTests : Online
    {
        [Fact]
        public void MaintenanceOpensTheMaintenancePanelAndLaterRequestsStillWork()
        {
            server.Maintenance = "ただいまメンテナンス中です";
            // Finish returns Maintenance, and the panel shows the server's message.
            Assert.Equal(NetworkSCWebError.Maintenance, Send(Manager.Finish).ErrorCode);
            Assert.True(NewMaintenancePanel.Instance.panel.activeSelf);
            Assert.Contains("messageText: ただいまメンテナンス中です", console.ToString());

            server.Maintenance = null;
            // Once maintenance is cleared, the next request succeeds, so the error leaves nothing
            // that blocks later calls.
            Assert.Equal(NetworkSCWebError.NoError, Send(Manager.Finish).ErrorCode);
        }

        [Fact]
        public void NegativeCodeSetsUpdateFlagsAndItsDialogRestartsTheGame()
        {
            // A negative code with the update flag set copies the flag and URL into GameData and
            // shows the message in an error popup titled with the code.
            server.ErrorCode = -200;
            server.ErrorMessage = "アプリを更新してください";
            server.UpdateFlg = true;
            server.UrlUpdate = "http://store.example/app";
            Assert.Equal((NetworkSCWebError)(-200), Send(Manager.Finish).ErrorCode);
            Assert.True(GameData.updateFlg);
            Assert.Equal("http://store.example/app", GameData.urlUpdate);
            Assert.True(RunUntil(() => console.ToString().Contains("popupText: アプリを更新してください")));
            Assert.Contains("popupTitle: 通信エラー:-200[-200]", console.ToString());

            Press(PopupManager.Instance.closeIcon);
            // Splitting on "[scene] Init" gives 3 pieces when it appears twice: once at boot and
            // once more after the dialog restarts the game.
            Assert.True(RunUntil(() => console.ToString().Split(new[] { "[scene] Init" }, StringSplitOptions.None).Length == 3));
        }

        [Fact]
        public void PositiveCodeReachesTheCallerWithoutADialog()
        {
            // Positive codes go back to the caller. Half a second later no popup is open.
            server.ErrorCode = (int)NetworkSCWebError.ShortageValue;
            Assert.Equal(NetworkSCWebError.ShortageValue, Send(Manager.Finish).ErrorCode);
            Run(0.5f);
            Assert.False(PopupManager.Instance.IsOpen);
        }

        [Fact]
        public void NoNetworkEndsInNotConnectedAndASilentServerInTimeout()
        {
            Application.internetReachability = NetworkReachability.NotReachable;
            // When the network is unreachable, Finish ends in NotConnected within 12 s and shows
            // the matching popup.
            Assert.Equal(NetworkSCWebError.NotConnected, Send(Manager.Finish, 12f).ErrorCode);
            Assert.True(RunUntil(() => console.ToString().Contains("popupTitle: 通信エラー:NotConnected")));
            Press(PopupManager.Instance.closeIcon);
            Run(1f);

            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            // A listener on port 0 gets a free port. It takes connections but never answers, so
            // the request can only end by timing out. The 35 s limit leaves room for that.
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            try
            {
                Manager.networkConfig.BaseURL = "127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/game/connect";
                Assert.Equal(NetworkSCWebError.Timeout, Send(Manager.Finish, 35f).ErrorCode);
                Assert.True(RunUntil(() => console.ToString().Contains("popupTitle: 通信エラー:Timeout")));
            }
            finally
            {
                // Stopped in finally so the port is freed even if the test fails.
                silent.Stop();
            }
        }
    }
}
