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
        static QuizSequence Quiz { get { return Object.FindObjectOfType<QuizSequence>(); } }
        static MainGame Main { get { return Object.FindObjectOfType<MainGame>(); } }

        /// <summary>The owned units, a team of six saved on the server and kept as the team edit keeps it, the first quest, the quiz scene.</summary>
        void StartBattle()
        {
            GameManager.Instance.GameData.userActionPointList["2"] = new UserActionPointList { id = "2", currentValue = 5, valueMax = 5 };
            Assert.Equal(Circle.Common.SCWeb.NetworkSCWebError.NoError, Send(cb => Manager.UnitRefresh(cb)).ErrorCode);
            var team = new[] { 1, 2, 3, 1, 2, 3 };
            Assert.Equal(Circle.Common.SCWeb.NetworkSCWebError.NoError, Send(cb => Manager.DeckSet(1, 1, 2, 3, 1, 2, 3, cb)).ErrorCode);
            GameManager.Instance.GameData.userDeckList[0].mstCardIds = team;
            Assert.Equal(Circle.Common.SCWeb.NetworkSCWebError.NoError, Send(Manager.QuestRefresh).ErrorCode);
            SceneManager.LoadScene("Quiz");
        }

        bool Asked(string question) { return RunUntil(() => Quiz != null && Quiz.questionPanel.questionText.text == question && Quiz.questionPanel.TimeBar.AnswerTime > 0f); }

        static int Button(GameObject panel, string label)
        {
            var buttons = panel.GetComponent<QuizAnswerPanel>().answerButtons;
            return System.Array.FindIndex(buttons, b => b.GetComponentInChildren<TMPro.TextMeshProUGUI>(true).text.EndsWith(label));
        }

        [Fact]
        public void ACorrectAnswerAttacksTheEnemiesAndAWrongOneLetsThemStrikeBack()
        {
            StartBattle();
            Assert.True(Asked("日本の首都は？"));
            Assert.Contains("見習い剣士 ★ Fire", console.ToString());
            Assert.Contains("[battle] スライム appears: hp 120/120", console.ToString());
            int hp = Main.TeamHp;
            Quiz.OnAnswerSelected(Button(Quiz.answer4PanelObject, "東京"));
            Assert.True(RunUntil(() => console.ToString().Contains("[battle] player 0 unit 1 hits enemy 0"), 20f));
            Assert.True(Main.enemies.GetHp(0) < 120);
            Assert.Equal(1, Main.ComboCount);

            // 不正解: ユニットは落ち、連続正解は切れ、2ターン目にスライムが攻撃する
            Assert.True(Asked("小さい順に選べ"));
            Quiz.OnAnswerSelected(Button(Quiz.answer6PanelObject, "3"));
            Assert.True(RunUntil(() => Main.TeamHp < hp, 20f));
            Assert.Equal(0, Main.ComboCount);
            Assert.Contains("[battle] スライム attacks: 30", console.ToString());
        }

        [Fact]
        public void DamageFollowsPowerCriticalAndElementAndSkipsTheDead()
        {
            var settings = ScriptableObject.CreateInstance<BattleSettings>();
            Assert.Equal(Type.Large, BattleData.GetElementType(Element.Fire, Element.Wood));
            Assert.Equal(Type.Small, BattleData.GetElementType(Element.Wood, Element.Fire));
            Assert.Equal(Type.Large, BattleData.GetElementType(Element.Light, Element.Dark));
            Assert.Equal(Type.Normal, BattleData.GetElementType(Element.Fire, Element.Light));

            // 火(攻撃力100)が木の敵を 100 × 1.3(ハイクリティカル) × 1.5 で倒し、次から水の敵を × 0.5 で。全滅の後は攻撃なし
            var data = new BattleData();
            var unit = new UserUnitList { id = 1, power = 100 };
            var hp = new[] { 150, 100 };
            int total = data.SetPlayerAttack(0, new[] { unit, unit, unit, unit }, QuizCritical.High, hp, new[] { Element.Wood, Element.Water }, settings);
            Assert.Equal(new[] { 0, 1, 1 }, Enumerable.Range(0, 3).Select(i => data.GetPlayerAttack(0, i)[0].Target));
            Assert.Equal(195, data.GetPlayerAttack(0, 0)[0].Attack);
            Assert.Equal(Type.Small, data.GetPlayerAttack(0, 1)[0].Type);
            Assert.Equal(65, data.GetPlayerAttack(0, 2)[0].Attack);
            Assert.Empty(data.GetPlayerAttack(0, 3));
            Assert.Equal(195 + 65 + 65, total);
            Assert.Empty(data.GetPlayerAttack(1, 0));
        }

        [Fact]
        public void ScoresAreBySeatWithResultsOfTheSeatedPlayerAndComboIsCapped()
        {
            var param = new QuizParamData();
            param.CorrectCounts[3] = 5;
            param.CorrectCounts[0] = 2;
            var score = new QuizTeamScore();
            score.MakeupScore(param, new[] { 10, 20, 30, 40 }, new[] { 0, 0, 1, 0 }, new[] { 3, 0, 1, 2 });
            Assert.Equal(5, score.playerScores[0].correctAnswerCount);
            Assert.Equal(2, score.playerScores[1].correctAnswerCount);
            Assert.Equal(0, score.playerScores[2].correctAnswerCount);
            Assert.Equal(30, score.playerScores[2].damage);

            SceneManager.LoadScene("Quiz");
            Run(0.5f);
            var combo = Main.combo;
            combo.SetNumber(1);
            Assert.False(combo.gameObject.activeSelf);
            combo.SetNumber(120);
            Assert.Equal("99", combo.transform.Find("number").GetComponent<TMPro.TextMeshProUGUI>().text);
        }
    }
}
