/*
 * Exercises PopupManager's modes and its handling of a popup asked for while another is open,
 * every MenuBase animation mode, the legal notice, the web view panel, the typing balloon and the
 * screen tutorial's saved seen flag. The constructor starts the program and loads the Dialogs
 * scene before each test. Callbacks append to closed, so a test can check which popup answered,
 * with what number and in what order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Circle;
using Circle.Common;
using Circle.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The modal popups, MenuBase panels, legal notice, balloon and screen tutorial, from the start.</summary>
    public class DialogTests : Frames
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so the list starts empty every time.
        /// </summary>
        readonly List<string> closed = new List<string>();

        public DialogTests()
        {
            Player.Program.Start();
            Player.Program.Run("scene Dialogs");
            Run(0.1f);
        }

        static PopupManager Popup { get { return PopupManager.Instance; } }
        /// <summary>
        /// Reads the component on go itself, not its children; throws if there is none.
        /// </summary>
        static string Text(GameObject go) { return go.GetComponent<TextMeshProUGUI>().text; }
        static string Label(Button button) { return button.GetComponentInChildren<TextMeshProUGUI>().text; }

        [Fact]
        public void EachPopupModeShowsItsButtonsAndCallsBackWithTheNumber()
        {
            Popup.ShowPopupYesNo("確認", "本文", id => closed.Add("yesno " + id));
            Assert.True(RunUntil(() => Popup.isMenuReady));
            Assert.Equal("確認", Text(Popup.popupTitle));
            Assert.Equal("本文", Text(Popup.popupText));
            // Yes/no shows only the two-button row, with no close icon.
            Assert.True(Popup.buttons2.activeSelf);
            Assert.False(Popup.buttons1.activeSelf || Popup.buttons3.activeSelf || Popup.closeIcon.gameObject.activeSelf);
            Assert.Equal("はい", Label(Popup.button2_1));
            Assert.Equal("いいえ", Label(Popup.button2_2));
            // The second button answers 2, once the close has finished.
            Popup.button2_2.onClick.Invoke();
            Assert.True(RunUntil(() => !Popup.IsOpen));
            Assert.Equal(new[] { "yesno 2" }, closed);

            // A titled mode with no title falls back to the untitled size; the close icon answers 0.
            Popup.ShowPopup("", "small", PopupMode.SmallCloseIcon, id => closed.Add("small " + id));
            Assert.True(RunUntil(() => Popup.isMenuReady));
            // No buttons in this mode; only the close icon shows.
            Assert.Equal(0, Popup.ButtonNum);
            Assert.True(Popup.closeIcon.gameObject.activeSelf);
            Assert.Equal("", Text(Popup.popupTitle));
            Popup.closeIcon.onClick.Invoke();
            Assert.True(RunUntil(() => closed.Count == 2));
            Assert.Equal("small 0", closed[1]);

            // Custom counts its texts up to the first empty one.
            Popup.ShowPopup("題", "custom", PopupMode.Custom, id => closed.Add("custom " + id), "A", "", "C");
            Assert.True(RunUntil(() => Popup.isMenuReady));
            // The texts A, empty and C give one button, because counting stops at the empty second
            // text.
            Assert.Equal(1, Popup.ButtonNum);
            Assert.True(Popup.buttons1.activeSelf);
            Assert.Equal("A", Label(Popup.button1_1));
            Popup.button1_1.onClick.Invoke();
            Assert.True(RunUntil(() => closed.Count == 3));
            Assert.Equal("custom 1", closed[2]);

            // The indicators toggle; a popup that finishes opening hides the now-loading one.
            PopupManager.ShowNowLoading(true);
            Assert.True(PopupManager.IsShowNowLoading());
            PopupManager.ShowSceneLoading(true);
            Assert.True(PopupManager.IsShowSceneLoading());
            PopupManager.ShowSceneLoading(false);
            Assert.False(PopupManager.IsShowSceneLoading());
            Popup.ShowPopupClose("", "x");
            Assert.True(RunUntil(() => Popup.isMenuReady));
            // Once the close popup has finished opening, the now-loading indicator turned on
            // earlier is off.
            Assert.False(PopupManager.IsShowNowLoading());
        }

        [Fact]
        public void APopupAskedWhileOneIsOpenClosesItThenShows()
        {
            Popup.ShowPopupYesNo("一", "first", id => closed.Add("first " + id));
            Assert.True(RunUntil(() => Popup.isMenuReady));
            // The second request closes the first, whose callback gets 0, and then shows the
            // second.
            Popup.ShowPopupYes("", "second", id => closed.Add("second " + id));
            Assert.True(RunUntil(() => closed.Count == 1 && Popup.isMenuReady));
            Assert.Equal("first 0", closed[0]);
            Assert.Equal("second", Text(Popup.popupText));
            // The single Yes button answers 1.
            Popup.button1_1.onClick.Invoke();
            Assert.True(RunUntil(() => closed.Count == 2));
            Assert.Equal("second 1", closed[1]);
        }

        [Fact]
        public void EveryMenuModeOpensAndClosesWithItsCallback()
        {
            // Builds a fresh menu for each AnimMode and runs it through a full open and close.
            foreach (MenuBase.AnimMode mode in Enum.GetValues(typeof(MenuBase.AnimMode)))
            {
                var root = new GameObject("Menu" + mode);
                var menu = root.AddComponent<MenuBase>();
                menu.parentObj = new GameObject("Parent");
                menu.parentObj.transform.SetParent(root.transform, false);
                // The parent starts at y 500 and the child at (10, 20), so the slide in and the
                // return can both be measured.
                menu.parentObj.transform.localPosition = new Vector3(0f, 500f, 0f);
                menu.objs = new[] { new GameObject("Obj") };
                menu.rightDownSideObjs = new[] { new GameObject("RightDown") };
                menu.objs[0].transform.localPosition = new Vector3(10f, 20f, 0f);
                menu.inAnimMode = menu.outAnimMode = mode;

                menu.PanelIn();
                // Each mode has 2 seconds to open, and the message names the mode that failed.
                Assert.True(RunUntil(() => menu.isMenuReady, 2f), mode + " never finished opening");
                Assert.False(menu.IsAnimation);
                // Opening brings the parent to the origin.
                Assert.Equal(Vector3.zero, menu.parentObj.transform.localPosition);

                bool called = false;
                menu.PanelOut(() => called = true);
                Assert.True(RunUntil(() => called, 2f), mode + " never called back on close");
                Assert.False(menu.IsAnimation);
                Assert.False(menu.isMenuOpen);
                // Closing puts the parent back at its starting y of 500.
                Assert.Equal(500f, menu.parentObj.transform.localPosition.y);
                if (mode == MenuBase.AnimMode.Up)
                    Assert.Equal(20f + 1280f, menu.objs[0].transform.localPosition.y, 2);
                if (mode == MenuBase.AnimMode.Active)
                    Assert.False(menu.objs[0].activeSelf);
            }
        }

        [Fact]
        public void LegalNoticeShowsTheChosenTextAndHides()
        {
            var legal = LegalNotice.Instance;
            var screen = Console.Out;
            // Console output is muted while the notice loads and is restored in finally, even if
            // Show throws.
            Console.SetOut(TextWriter.Null);
            try
            {
                legal.Show(LegalNotice.Sentence.UserAgreement);
                legal.Show(LegalNotice.Sentence.Tokusho);
            }
            finally { Console.SetOut(screen); }
            var shown = Text(legal.text);
            Assert.StartsWith("<size=30><u>「特定商取引に関する法律」に基づく表示</u></size>\n\n", shown);
            // Splitting on the heading gives two parts only if it appears once, so the second Show
            // replaced the first text instead of adding to it.
            Assert.Equal(1, shown.Split(new[] { "特定商取引に関する法律」に基づく表示" }, StringSplitOptions.None).Length - 1);
            Assert.True(legal.dialog.activeSelf && legal.touchBlock.activeSelf);
            // The text opens scrolled to the top.
            Assert.Equal(1f, legal.scrollRect.verticalNormalizedPosition);
            Assert.True(RunUntil(() => legal.isMenuReady));

            legal.Hide();
            Assert.True(RunUntil(() => !legal.dialog.activeSelf));
            Assert.False(legal.touchBlock.activeSelf);
            Assert.Contains("se_cancel_01", SoundManager.Instance.PlayingSE);
        }

        [Fact]
        public void WebViewPanelOpensTheAddressAndReleasesIt()
        {
            var panel = UnityEngine.Object.FindObjectOfType<DataBackupWebViewPanel>();
            panel.PanelIn("http://127.0.0.1/page");
            Assert.True(GameManager.Instance.webViewManager.IsWebView());
            Assert.True(panel.gameObject.activeSelf);
            panel.OnClickCloseButton();
            Assert.False(GameManager.Instance.webViewManager.IsWebView());
            Assert.True(RunUntil(() => !panel.isMenuOpen));
        }

        [Fact]
        public void BalloonTypesWithBlipsSkipCompletesAndKillStops()
        {
            var serif = UnityEngine.Object.FindObjectOfType<Serif>();
            var text = serif.transform.Find("text").GetComponent<TextMeshProUGUI>();
            int done = 0;
            // Ten characters type out over time: after 0.4 s some but not all are visible and the
            // blip sound plays.
            serif.Open(0, "0123456789", "マギ", () => done++);
            Run(0.4f);
            Assert.InRange(text.maxVisibleCharacters, 1, 9);
            Assert.Contains("se_scenario_01", SoundManager.Instance.PlayingSE);
            // By 2 seconds all ten show and the callback has run once.
            Run(1.6f);
            Assert.Equal(10, text.maxVisibleCharacters);
            Assert.Equal(1, done);

            serif.Open(0, "0123456789", "マギ", () => done++);
            Run(0.3f);
            // Skip shows all ten at once and runs the callback.
            serif.Skip();
            Assert.Equal(10, text.maxVisibleCharacters);
            Assert.Equal(2, done);

            serif.Open(0, "0123456789", "マギ", () => done++);
            Run(0.3f);
            // Kill stops the typing with fewer than ten characters shown, runs no callback and
            // stops the blip.
            serif.Kill();
            Run(2f);
            Assert.True(text.maxVisibleCharacters < 10);
            Assert.Equal(2, done);
            Assert.DoesNotContain("se_scenario_01", SoundManager.Instance.PlayingSE);
        }

        [Fact]
        public void ScreenTutorialShowsItsLinesOnceAndIsSavedAsSeen()
        {
            var panel = UnityEngine.Object.FindObjectOfType<TutorialManager>().ScenesTutorialPanel;
            var line = panel.transform.Find("contentItem/Text").GetComponent<TextMeshProUGUI>();
            var chara = panel.transform.Find("chara");
            int finished = 0;
            // Tutorial 10 has two pages, each with its own face and mascot pose.
            TutorialManager.Instance.StartScenesTutorials(10, () => finished++);
            Assert.True(panel.activeSelf);
            Assert.StartsWith("ここは新しくできるようになった", line.text);
            Assert.True(chara.Find("face14").gameObject.activeSelf && chara.Find("mascot2").gameObject.activeSelf);
            panel.GetComponent<TutorialForScenes>().OnClickNextButton();
            Assert.StartsWith("そしてこっちが目玉ってやつだけど", line.text);
            Assert.True(chara.Find("face9").gameObject.activeSelf && !chara.Find("face14").gameObject.activeSelf);
            panel.GetComponent<TutorialForScenes>().OnClickNextButton();
            // The second Next ends it: the callback runs once and the panel hides.
            Assert.True(RunUntil(() => finished == 1));
            Assert.False(panel.activeSelf);

            // Seen is saved: after a restart it is skipped straight to its end.
            var path = Application.persistentDataPath;
            // After a reset, a different data path has no seen record, so the record is in the
            // save under the real path.
            Engine.Reset();
            Application.persistentDataPath = "elsewhere";
            Assert.Null(UserDataLoader.SaveData.TutorialForScenes);
            Application.persistentDataPath = path;
            Player.Program.Start();
            Player.Program.Run("scene Dialogs");
            Run(0.1f);
            // Restarted on the real path, tutorial 10 calls back at once without showing the
            // panel.
            TutorialManager.Instance.StartScenesTutorials(10, () => finished++);
            Assert.Equal(2, finished);
            Assert.False(TutorialManager.Instance.ScenesTutorialPanel.activeSelf);
        }
    }
}
