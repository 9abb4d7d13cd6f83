/*
 * Plays quiz battles against the test server and checks battle math, team scoring, the combo
 * display, the speed toggle, the battle log file and the ranking popups. StartBattle builds a real
 * session: progress, units and money are loaded, an auto-filled team is saved from the Unit scene,
 * quests are refreshed and Quiz is loaded. Asked then waits for a question to open for answers.
 * The damage and scoring tests call BattleData and QuizTeamScore directly with no scene; the rest
 * load one scene and drive its components.
 */
using System.Linq;
using Circle;
using Circle.Data;
using Circle.Data.BattleData;
using Circle.MainGame;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Element = Circle.Data.UnitMaster.Element;

namespace Game.Tests
{
    public class BattleTests : Online
    {
        /// <summary>
        /// Looked up on each access, so after a scene reload they return the new instance, or null
        /// when the scene is gone.
        /// </summary>
        static QuizSequence Quiz { get { return Object.FindObjectOfType<QuizSequence>(); } }
        static MainGame Main { get { return Object.FindObjectOfType<MainGame>(); } }

        /// <summary>The owned units and the points, a team of six auto-filled and saved by the team edit, the first quest, the quiz scene.</summary>
        void StartBattle()
        {
            Send(Manager.ProgressGet);
            Send(Manager.UnitRefresh);
            Send(Manager.MoneyRefresh);
            SceneManager.LoadScene("Unit");
            Run(0.5f);
            var unit = Object.FindObjectOfType<Circle.Unit>();
            unit.ButtonCustom();
            Run(1f);
            // The custom screen is the Unit scene's objUnitScene entry at index SceneMode.Custom.
            var custom = unit.objUnitScene[(int)Circle.Unit.SceneMode.Custom].GetComponent<UnitSceneCustom>();
            custom.AutoSetDeck();
            custom.ButtonDeckSave();
            // The save has reached the server once slot 0 of deck 0 is nonzero.
            Assert.True(RunUntil(() => server.Decks[0][0] != 0));
            // The quest refresh must succeed before Quiz loads.
            Assert.Equal(Circle.Common.SCWeb.NetworkSCWebError.NoError, Send(Manager.QuestRefresh).ErrorCode);
            SceneManager.LoadScene("Quiz");
        }

        /// <summary>
        /// Matches the text and also needs AnswerTime above 0, so it returns once answering has
        /// started, not while the question is still appearing.
        /// </summary>
        bool Asked(string question) { return RunUntil(() => Quiz != null && Quiz.questionPanel.questionText.text == question && Quiz.questionPanel.TimeBar.AnswerTime > 0f); }

        [Fact]
        public void ACorrectAnswerAttacksTheEnemiesAndAWrongOneLetsThemStrikeBack()
        {
            StartBattle();
            Assert.True(Asked("日本の首都は？"));
            Assert.Contains("見習い剣士 ★ Fire", console.ToString());
            Assert.Contains("[battle] スライム appears: hp 120/120", console.ToString());
            int hp = Main.TeamHp;
            Quiz.OnAnswerSelected(QuizTests.Button(Quiz.answer4PanelObject, "東京"));
            // A correct answer defeats the first enemy within 20 seconds and sets the combo to 1.
            Assert.True(RunUntil(() => console.ToString().Contains("[battle] スライム is defeated"), 20f));
            Assert.Contains("[battle] player 0 unit 8 hits enemy 0", console.ToString());
            Assert.Equal(1, Main.ComboCount);

            // 不正解: ユニットは落ち、連続正解は切れる。ゴブリンは3ターン目に攻撃し、倒れずに残る
            Assert.True(Asked("小さい順に選べ"));
            // The six-answer panel; the answer 3 is taken as wrong.
            Quiz.OnAnswerSelected(QuizTests.Button(Quiz.answer6PanelObject, "3"));
            Assert.True(Asked("クジラは魚である"));
            Assert.Equal(0, Main.ComboCount);
            Assert.Equal(hp, Main.TeamHp);
            // Option 0 answers the third question; the test then waits for team HP to drop below
            // its start.
            Quiz.OnAnswerSelected(0);
            Assert.True(RunUntil(() => Main.TeamHp < hp, 20f));
            Assert.Contains("[battle] ゴブリン attacks: 60", console.ToString());
            // Enemy 1 still has 200 HP.
            Assert.Equal(200, Main.enemies.GetHp(1));
        }

        [Fact]
        public void DamageFollowsPowerCriticalAndElementAndSkipsTheDead()
        {
            var settings = ScriptableObject.CreateInstance<BattleSettings>();
            // Fire beats wood, wood is weak against fire, light beats dark, and fire against light
            // is neutral.
            Assert.Equal(Type.Large, BattleData.GetElementType(Element.Fire, Element.Wood));
            Assert.Equal(Type.Small, BattleData.GetElementType(Element.Wood, Element.Fire));
            Assert.Equal(Type.Large, BattleData.GetElementType(Element.Light, Element.Dark));
            Assert.Equal(Type.Normal, BattleData.GetElementType(Element.Fire, Element.Light));

            // 火(攻撃力100)が木の敵を 100 × 1.3(ハイクリティカル) × 1.5 で倒し、次から水の敵を × 0.5 で。全滅の後は攻撃なし
            var data = new BattleData();
            var unit = new UserUnitList { id = 1, power = 100 };
            var hp = new[] { 150, 100 };
            // Four attacks of power 100 against HP 150 and 100 with a high critical. The first hit
            // is 100 × 1.3 × 1.5 = 195, which kills enemy 0. The next two hit the water enemy for
            // 100 × 1.3 × 0.5 = 65 each, and 130 kills it.
            int total = data.SetPlayerAttack(0, new[] { unit, unit, unit, unit }, QuizCritical.High, hp, new[] { Element.Wood, Element.Water }, settings);
            Assert.Equal(new[] { 0, 1, 1 }, Enumerable.Range(0, 3).Select(i => data.GetPlayerAttack(0, i)[0].Target));
            Assert.Equal(195, data.GetPlayerAttack(0, 0)[0].Attack);
            Assert.Equal(Type.Small, data.GetPlayerAttack(0, 1)[0].Type);
            Assert.Equal(65, data.GetPlayerAttack(0, 2)[0].Attack);
            // The fourth unit finds both enemies dead, so it has no attack, and the total is 195 +
            // 65 + 65 = 325.
            Assert.Empty(data.GetPlayerAttack(0, 3));
            Assert.Equal(195 + 65 + 65, total);
            // Player 1 was never set, so its list is empty.
            Assert.Empty(data.GetPlayerAttack(1, 0));
        }

        [Fact]
        public void ScoresAreBySeatWithResultsOfTheSeatedPlayerAndComboIsCapped()
        {
            var param = new QuizParamData();
            param.CorrectCounts[3] = 5;
            param.CorrectCounts[0] = 2;
            var score = new QuizTeamScore();
            // Seat i takes CorrectCounts of the player in the last array, {3,0,1,2}. Seat 0 gets
            // player 3's 5, seat 1 gets player 0's 2, and seat 2 gets player 1's 0. Damage is read
            // by seat, so seat 2 keeps 30.
            score.MakeupScore(param, new[] { 10, 20, 30, 40 }, new[] { 0, 0, 1, 0 }, new[] { 3, 0, 1, 2 });
            Assert.Equal(5, score.playerScores[0].correctAnswerCount);
            Assert.Equal(2, score.playerScores[1].correctAnswerCount);
            Assert.Equal(0, score.playerScores[2].correctAnswerCount);
            Assert.Equal(30, score.playerScores[2].damage);

            SceneManager.LoadScene("Quiz");
            Run(0.5f);
            var combo = Main.combo;
            // A combo of 1 is not shown; 120 is shown capped at 99.
            combo.SetNumber(1);
            Assert.False(combo.gameObject.activeSelf);
            combo.SetNumber(120);
            Assert.Equal("99", combo.transform.Find("number").GetComponent<TMPro.TextMeshProUGUI>().text);
        }

        [Fact]
        public void SpeedToggleFlipsTheSavedFlagAndTheTimeScaleLeavingRunsAtOneAndASavedTwiceSpeedIsAppliedAfterAReload()
        {
            Send(Manager.QuestRefresh);
            SceneManager.LoadScene("Quiz");
            Run(0.5f);
            Object.FindObjectOfType<QuestHighSpeedIndicator>().ToggleQuestHighSpeed();
            Assert.True(UserDataLoader.SaveData.IsQuesthighSpeed);
            // The toggle saves the flag and doubles the time scale at once.
            Assert.Equal(2f, Time.timeScale);

            // 出ると等速に戻り、保存される。起動し直し(設定はファイルから)てクイズに戻ると2倍速
            SceneManager.LoadScene("Unit");
            Run(0.5f);
            // Leaving the quiz puts the time scale back to 1.
            Assert.Equal(1f, Time.timeScale);
            var saved = Application.persistentDataPath;
            // Under a different data path the flag reads false, so the saved true belongs to the
            // save under the real path.
            Application.persistentDataPath = saved + "-other";
            Assert.False(UserDataLoader.SaveData.IsQuesthighSpeed);
            Application.persistentDataPath = saved;
            SceneManager.LoadScene("Quiz");
            Run(0.5f);
            // Back on the real path, reloading Quiz applies the saved double speed.
            Assert.Equal(2f, Time.timeScale);
            Object.FindObjectOfType<QuestHighSpeedIndicator>().ToggleQuestHighSpeed();
            Assert.False(UserDataLoader.SaveData.IsQuesthighSpeed);
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void TheLogRecorderLogsTheBattleAndSavesItWhenTheSceneIsLeftMidBattleOnly()
        {
            var log = System.IO.Path.Combine(Application.persistentDataPath, "photonlog_Quest.txt");
            Send(Manager.QuestRefresh);
            SceneManager.LoadScene("Quiz");
            Run(1f);
            SceneManager.LoadScene("Unit");
            Run(0.5f);
            // Entering and leaving Quiz with no battle writes no log file.
            Assert.False(System.IO.File.Exists(log));

            StartBattle();
            Assert.True(Asked("日本の首都は？"));
            // Leaving while the battle waits for an answer writes the log, with the chapter, quest
            // and last state.
            SceneManager.LoadScene("Unit");
            Run(0.5f);
            var text = System.IO.File.ReadAllText(log);
            Assert.Contains("Quest:chap:1,quest:1", text);
            Assert.Contains("Last:WaitQuizAnswer", text);
            // Checks the block layout with its newline separators.
            Assert.Contains(">Quest<\nchap:1,quest:1\nL:WaitQuizAnswer,D:", text);
        }

        [Fact]
        public void TheRankingListsTenRowsFromTheServerAndARowOpensTheTeamOrTheLeaderAndClosingCallsBack()
        {
            // Fetches ranking 1 before the scene loads.
            Send(cb => Manager.RankingRewardGet(1, cb));
            SceneManager.LoadScene("Ranking");
            Run(0.5f);
            var ranker = Object.FindObjectOfType<PlayerRanker>();
            bool closed = false;
            // SetRanker gets the UnitDetail object and a close callback.
            ranker.SetRanker(Object.FindObjectOfType<Circle.UnitDetail>().gameObject, () => closed = true);
            Run(1f);
            Assert.Equal("ランカー1", ranker.userNames[0].text);
            Assert.Equal("ランカー10", ranker.userNames[9].text);
            // Ten rows, with points formatted with thousands separators.
            Assert.Equal("1,200,000", ranker.userPoints[0].text);

            // The argument is the rank, not a row index: 2 opens the second name, which is row 1.
            // The ranker hides while the team info is open and shows again when it closes.
            ranker.OnOpenTeamInfo(2);
            Assert.False(ranker.gameObject.activeSelf);
            var info = Object.FindObjectOfType<TeamInfo>();
            Assert.Equal("ランカー2", info.userName.text);
            Assert.Equal("盗賊 Lv.18", info.units[0].text);
            info.OnClickClose();
            Assert.True(ranker.gameObject.activeSelf);

            // Opens the leader's unit detail for rank 10.
            ranker.OnOpenLeaderUnitDetail(10);
            var detail = Object.FindObjectOfType<Circle.UnitDetail>();
            Assert.Equal("10/<color=#ffffff>20</color>", detail.objTextLevel.GetComponent<TMPro.TextMeshProUGUI>().text);
            ranker.OnClosePopup();
            // Closing runs the callback and destroys the ranker; Unity's == reports a destroyed
            // object as null.
            Assert.True(RunUntil(() => closed && ranker == null));
        }
    }
}
