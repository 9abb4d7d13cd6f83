/*
 * Runs the debug scene's tools while logged in and checks their flags, saves, sounds, logs and
 * opened links. The constructor loads the Debug scene before each test. Panel looks the panel up
 * on every use, so after a reset it finds nothing once the scene has left.
 */
using System;
using System.IO;
using System.Linq;
using Circle;
using Circle.Common.SCWeb;
using Circle.Data;
using Circle.Init;
using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The debug tools and the data-backup page: the debug panel, UUID input, SE test and debug print, logged in from the start.</summary>
    public class DebugToolTests : Online
    {
        public DebugToolTests()
        {
            Player.Program.Run("scene Debug");
            Run(0.1f);
        }

        static DebugPanel Panel { get { return UnityEngine.Object.FindObjectOfType<DebugPanel>(); } }

        [Fact]
        public void OkAndCancelSetTheDebugFlagsAndTheBuildTextShows()
        {
            Panel.PanelIn();
            Panel.JenkinsBuildVersionInit();
            // The expected text uses build number 0 and job local.
            Assert.Equal("<color=#CCCCCC>JenkinsBuild\n\nBUILD_NUMBER=0\n\nJOB_NAME=local\n\n</color>", Panel.jenkinsBuildVersion.GetComponent<TextMeshProUGUI>().text);
            Panel.speedUp.isOn = true;
            // OK is pressed only after the panel has finished opening; it sets both flags and then
            // closes.
            Assert.True(RunUntil(() => Panel.isMenuReady));
            Panel.OnClickOK();
            Assert.True(GameData.isEnableDebugParam);
            Assert.True(GameData.isSpeedUp);
            Assert.True(RunUntil(() => !Panel.isMenuOpen));

            Panel.speedUp.isOn = false;
            // Cancel clears the debug flag but leaves isSpeedUp true, even with the toggle now
            // off.
            Panel.OnClickCancel();
            Assert.False(GameData.isEnableDebugParam);
            Assert.True(GameData.isSpeedUp);
        }

        [Fact]
        public void ApplyProgressSetsTheChosenProgress()
        {
            Panel.userPhaseDropDown.value = 2;
            // Dropdown index 2 is logged as progress 3. It sets the town tutorial flag; the gacha
            // flag is either missing or false.
            Panel.OnClickApplyProgressButton();
            Assert.True(RunUntil(() => console.ToString().Contains("進行度:3")));
            Assert.True(GameManager.Instance.GameData.progress[Progress.N_TownTutorial]);
            Assert.False(GameManager.Instance.GameData.progress.ContainsKey(Progress.N_Gacha) && GameManager.Instance.GameData.progress[Progress.N_Gacha]);
        }

        [Fact]
        public void ResetDeletesTheSaveAndReturnsToInit()
        {
            var uuid = UserDataLoader.SaveData.UUID;
            Assert.Contains("[login] register finish: NoError, uuid " + uuid, console.ToString());
            Assert.True(NetworkSCWebManager.IsRegistered);
            SoundManager.Instance.PlayBGM("bgm001");

            // Reset unregisters, deletes usersave.dat, empties the UUID, stops the BGM and returns
            // to Init, which is the last console line.
            Panel.OnClickResetButton();
            Assert.False(NetworkSCWebManager.IsRegistered);
            Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "usersave.dat")));
            Assert.Equal("", UserDataLoader.SaveData.UUID);
            Assert.Equal("", SoundManager.Instance.GetCurrentBGMName());
            Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<DebugPanel>() == null));
            Assert.EndsWith("[scene] Init", console.ToString().Trim());
        }

        [Fact]
        public void UuidInputReturnsTheTypedUuidOrEmptyOnBack()
        {
            var input = UnityEngine.Object.FindObjectOfType<DebugInputUUID>();
            string got = null;
            // Each call gets a fresh callback. OK returns the preset unless OnEndEdit replaced it,
            // and Back returns an empty string.
            input.DoInputName("preset", uuid => got = uuid);
            Assert.True(RunUntil(() => input.isMenuReady));
            input.OnClickOK();
            Assert.True(RunUntil(() => got != null));
            Assert.Equal("preset", got);
            Assert.False(input.IsAnimation);

            got = null;
            input.DoInputName("preset", uuid => got = uuid);
            Assert.Equal("preset", input.inputField.text);
            input.OnEndEdit("typed");
            Assert.True(RunUntil(() => input.isMenuReady));
            input.OnClickOK();
            Assert.True(RunUntil(() => got != null));
            Assert.Equal("typed", got);

            got = null;
            input.DoInputName("preset", uuid => got = uuid);
            Assert.True(RunUntil(() => input.isMenuReady));
            input.OnClickBack();
            Assert.True(RunUntil(() => got != null));
            Assert.Equal("", got);
        }

        [Fact]
        public void SeTestPanelPlaysTheNumberedSounds()
        {
            var sound = SoundManager.Instance;
            // The Debug scene already plays its own BGM.
            Assert.Equal("FF5Dungeon", sound.GetCurrentBGMName());
            var panel = UnityEngine.Object.FindObjectOfType<Circle.SETestPanel.SETestPanel>();
            panel.OnClickSEButton(3);
            panel.OnClickSEButton(16);
            // PlayingSE keeps its order, so button 16's sound is last.
            Assert.Equal("SE_BT_AB01_04", sound.PlayingSE.Last());
            panel.OnClickBGMButton(1);
            panel.OnClickBGMButton(5);
            // The later BGM button replaces the earlier one.
            Assert.Equal("bgm002", sound.GetCurrentBGMName());
        }

        [Fact]
        public void DebugPrintTextIsShownForItsCountOfFrames()
        {
            DebugPrint.Print(10, 20, "hello", 2);
            Run(0.5f);
            // The text is shown at 10,20 for 2 frames, so exactly two gui log lines appear within
            // half a second.
            Assert.Equal(2, console.ToString().Split('\n').Count(l => l.StartsWith("[gui] 10,20: hello")));
        }

        [Fact]
        public void DataBackupOpensTheBridgeRegTopWithTheUuidAndDeviceType()
        {
            Player.Program.Run("scene Dialogs");
            Run(0.1f);
            var panel = UnityEngine.Object.FindObjectOfType<DataBackupPanel>();
            BackButtonManager.Push(BackButtonManager.BackMode.ChangeName);
            panel.PanelIn();
            Assert.True(RunUntil(() => panel.isMenuReady));
            panel.OnClickOKButton();
            // The link is the server URL plus bridge/reg/top, with the UUID and type=2.
            Assert.Contains("[open-url] " + Player.Program.ServerUrl + "bridge/reg/top?UUID=" + UserDataLoader.SaveData.UUID + "&type=2", console.ToString());
            Assert.True(RunUntil(() => !panel.isMenuOpen));
            Assert.Contains("se_ok_03", SoundManager.Instance.PlayingSE);
        }
    }
}
