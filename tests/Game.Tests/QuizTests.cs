/*
 * Drives the quiz scene end to end against the server object of the Online base. A quest refresh
 * comes first, then the Quiz scene loads, and answers go in through QuizSequence.OnAnswerSelected
 * at button positions found by their labels. Before each action the tests wait with RunUntil on
 * scene state: question text, round number, a running time bar, result text or console output.
 * TutorialQuizTests use the Frames base instead and cover the tutorial scene, the CSV table read
 * by TutorialQuizDataManager, and the genre-select countdown.
 */
using System.Collections.Generic;
using System.Linq;
using Circle;
using Circle.Common.SCWeb;
using Circle.Data;
using Circle.MainGame;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class QuizTests : Online
    {
        /// <summary>
        /// Looked up again on every access, so it is null until a QuizSequence exists and always
        /// follows the current scene's instance.
        /// </summary>
        static QuizSequence Quiz { get { return Object.FindObjectOfType<QuizSequence>(); } }

        /// <summary>Loads the first quest (its quiz weight is 101), then the quiz scene.</summary>
        void StartQuest()
        {
            // Asserting NoError here stops the test at a failed refresh instead of leaving it to
            // show up later as a timed-out wait.
            Assert.Equal(NetworkSCWebError.NoError, Send(Manager.QuestRefresh).ErrorCode);
            SceneManager.LoadScene("Quiz");
        }

        /// <summary>
        /// The null check comes first because the scene may still be loading. Tests answer only
        /// once the text matches and the time bar has a positive AnswerTime.
        /// </summary>
        bool Asked(string question) { return RunUntil(() => Quiz != null && Quiz.questionPanel.questionText.text == question && Quiz.questionPanel.TimeBar.AnswerTime > 0f); }

        /// <summary>The label on a button of the panel now showing.</summary>
        internal static int Button(GameObject panel, string label)
        {
            var buttons = panel.GetComponent<QuizAnswerPanel>().answerButtons;
            // Returns the index in answerButtons of the first button whose text, inactive children
            // included, ends with the label, or -1 if none does. EndsWith lets "1" also match a
            // text such as "1: 1".
            return System.Array.FindIndex(buttons, b => b.GetComponentInChildren<TMPro.TextMeshProUGUI>(true).text.EndsWith(label));
        }

        [Fact]
        public void RoundsAskEachStyleJudgeTheAnswerAndTimeOut()
        {
            // The quiz_anser of this entry is a string rather than an array. The last part of the
            // test expects a "Convert failed : QuizLists[4]." message, so this entry is the fifth
            // in the download.
            server.ExtraQuizEntries.Add("{\"quiz_id\":99,\"quiz_genre\":1,\"quiz_subgenre\":1,\"quiz_style\":1,\"quiz_star\":1,\"quiz_sentence\":\"x\",\"quiz_anser\":\"no array\"}");
            StartQuest();

            // 四択: the first answer is correct, wherever it was shuffled to; a fast answer is a high critical.
            Assert.True(Asked("日本の首都は？"));
            Assert.Equal(1, Quiz.quizParamData.RoundNo);
            Quiz.OnAnswerSelected(Button(Quiz.answer4PanelObject, "東京"));
            // The judgement and its critical level are read from console output, and the test
            // waits for them because they appear after the answer call returns.
            Assert.True(RunUntil(() => console.ToString().Contains("正解！ ハイクリティカル")));
            Assert.Contains("[sound] play se_quiz_06", console.ToString());

            // 数字: the correct answers in order; a wrong order is incorrect.
            Assert.True(Asked("小さい順に選べ"));
            // Tapping 1 and then 3 is a wrong order for this record, and two taps are enough for
            // it to be judged.
            Quiz.OnAnswerSelected(Button(Quiz.answer6PanelObject, "1"));
            Quiz.OnAnswerSelected(Button(Quiz.answer6PanelObject, "3"));
            Assert.True(RunUntil(() => Quiz.resultPanel.resultText.text == "不正解…"));
            Assert.Equal(QuizYesNo.No, Quiz.quizParamData.LastAnswerResults[0]);
            // After judging, the panel's labels change, and the test waits for a button whose text
            // ends in "1: 1".
            Assert.True(RunUntil(() => Button(Quiz.answer6PanelObject, "1: 1") >= 0));

            // ○×: the record says ×.
            Assert.True(Asked("クジラは魚である"));
            // Index 1 is passed directly instead of being found by label. With × as the record's
            // answer, the result must start with 正解！.
            Quiz.OnAnswerSelected(1);
            Assert.True(RunUntil(() => Quiz.resultPanel.resultText.text.StartsWith("正解！")));

            // 入力: typed on the board keys up to the model answer's length.
            Assert.True(Asked("日本の国花は？(カタカナ)"));
            foreach (var c in "サクラ")
                Quiz.OnAnswerSelected(Button(Quiz.answerInputPanelObject, c.ToString()));
            // Of rounds 1 to 4, rounds 1, 3 and 4 were right and round 2 was wrong, so
            // CorrectCounts[0] is 3 while four quizzes are counted.
            Assert.True(RunUntil(() => Quiz.quizParamData.CorrectCounts[0] == 3));
            Assert.Equal(4, Quiz.quizParamData.AllGenresQuizCounts);

            // The bad entry was dropped; the rounds go on with a new download, and left alone the 20 s run out.
            Assert.True(Asked("日本の首都は？"));
            // The fifth round shows the first question again instead of the dropped fifth entry.
            Assert.Equal(5, Quiz.quizParamData.RoundNo);
            // Nothing is pressed, and the limit of 25 is above the 20 s answer time, so the round
            // can run out.
            Assert.True(RunUntil(() => Quiz.resultPanel.resultText.text == "不正解…", 25f));
            // A timed-out round records the constant TimeOutAnswerTime as its answer time.
            Assert.Equal(QuizSequence.TimeOutAnswerTime, Quiz.quizParamData.LastAnswerTimes[0]);
            Assert.Contains("Convert failed : QuizLists[4].", console.ToString());
        }

        [Fact]
        public void AnInputQuizTakesEachModelAnswerAndJudgesAWrongEntryWrong()
        {
            StartQuest();
            // The input quiz comes 4th (a wrong entry) and 8th (the second model answer); the others end at two taps of the first button.
            for (int round = 1; round <= 8; round++)
            {
                // Each round waits for its own round number and a running time bar before any tap,
                // so taps never land in the previous round.
                Assert.True(RunUntil(() => Quiz != null && Quiz.quizParamData.RoundNo == round && Quiz.questionPanel.TimeBar.AnswerTime > 0f));
                if (round == 5)
                    Assert.Equal(QuizYesNo.No, Quiz.quizParamData.LastAnswerResults[0]);
                var entry = round == 4 ? "クラサ" : round == 8 ? "キク" : null;
                // ToArray maps every character to a key position before the first tap, so all
                // lookups read the board as it was at the start of the round.
                foreach (var position in entry == null ? new[] { 0, 0 } : entry.Select(c => Button(Quiz.answerInputPanelObject, c.ToString())).ToArray())
                    Quiz.OnAnswerSelected(position);
            }
            Assert.True(RunUntil(() => Quiz.quizParamData.AllGenresQuizCounts == 8));
            // After eight quizzes, index 0 is round 8's result, so キク is accepted, and the record
            // lists both model answers.
            Assert.Equal(QuizYesNo.Yes, Quiz.quizParamData.LastAnswerResults[0]);
            Assert.Equal(new[] { "サクラ", "キク" }, Quiz.quizParamData.LastQuizRecord.answers);
        }

        [Fact]
        public void ADownloadWithNoUsableQuizFailsWithItsCode()
        {
            // The manager is added to a bare GameObject, with no scene loaded.
            var manager = new GameObject("quiz").AddComponent<RemoteQuizDataManager>();
            int? failed = null;
            List<QuizRecord> got = null;
            // The failure callback is wired in both calls, so a failing code is caught whichever
            // request produces it.
            manager.RequestDownload(1, false, list => got = list, code => failed = code);
            Assert.True(RunUntil(() => got != null));
            Assert.Equal(new[] { 1, 2 }, got.Select(r => r.id));

            // Request 7 gives no usable quiz. Instead of an empty list, the manager passes the int
            // value of ParseError to the failure callback.
            manager.RequestDownload(7, false, list => got = null, code => failed = code);
            Assert.True(RunUntil(() => failed != null));
            Assert.Equal((int)NetworkSCWebError.ParseError, failed);
        }
    }

    public class TutorialQuizTests : Frames
    {
        [Fact]
        public void TheTutorialAsksTheTableFourAStepAndTheStepMovesOn()
        {
            Player.Program.Start();
            SceneManager.LoadScene("QuizTutorial");
            // FindObjectOfType is repeated inside the lambda because the QuizSequence does not
            // exist until the tutorial scene has loaded.
            Assert.True(RunUntil(() => Object.FindObjectOfType<QuizSequence>() != null && Object.FindObjectOfType<QuizSequence>().quizParamData.RoundNo == 1));
            var quiz = Object.FindObjectOfType<QuizSequence>();
            var start = Object.FindObjectOfType<BattleStartAction>();
            Assert.Equal("日本の首都は？", quiz.quizParamData.LastQuizRecord.question);

            // At progress 10 a correct answer moves the tutorial to step 2, read by the next download.
            start.progressCount = 10;
            Assert.True(RunUntil(() => quiz.questionPanel.TimeBar.AnswerTime > 0f));
            // Here the position comes from QuizAnswerRule.ButtonLabels matched exactly, not from
            // the button texts.
            quiz.OnAnswerSelected(System.Array.FindIndex(quiz.answer4PanelObject.GetComponent<QuizAnswerRule>().ButtonLabels, l => l == "東京"));
            Assert.True(RunUntil(() => quiz.quizParamData.RoundNo == 2));
            // The step has already changed by the time round 2 starts.
            Assert.Equal(TutorialQuizDataManager.QuizStep.Step2, start.tutorialQuizDataManager.TutorialQuizStep);
            // Rounds 2 to 4 get no answer, so the limit of 120 leaves them time to end. Round 5's
            // question then shows that the next download read step 2.
            Assert.True(RunUntil(() => quiz.quizParamData.RoundNo == 5, 120f));
            Assert.Equal("日本で一番高い山は？", quiz.quizParamData.LastQuizRecord.question);
        }

        [Fact]
        public void AShortLineRejectsTheTableAndABadLineIsSkipped()
        {
            var manager = new GameObject("quiz").AddComponent<TutorialQuizDataManager>();
            var csv = System.IO.Path.Combine(Resources.Root, "FirstBattleQuizTable.csv");
            // The real table is kept and written back in the finally block, so a failing assertion
            // still leaves the file as it was.
            var kept = System.IO.File.ReadAllText(csv);
            try
            {
                // Five lines of eleven fields each. The second line's first field is x, which is
                // not a number, and only that line is left out.
                System.IO.File.WriteAllText(csv, "1,1,1,t,1,Q1,A,B,C,D,1\nx,1,1,t,1,Q2,A,B,C,D,1\n2,1,1,t,1,Q3,A,B,C,D,1\n3,1,1,t,1,Q4,A,B,C,D,1\n4,1,1,t,1,Q5,A,B,C,D,1\n");
                List<QuizRecord> got = null;
                manager.LoadTutorialQuizTable(TutorialQuizDataManager.TutorialBattle.Battle01);
                // The list is checked straight after the call with no frames run, and no failure
                // callback is given.
                manager.RequestDownload(0, false, list => got = list, null);
                Assert.Equal(new[] { "Q1", "Q3", "Q4", "Q5" }, got.Select(r => r.question));

                // A second manager reads the rewritten file afresh.
                var other = new GameObject("quiz2").AddComponent<TutorialQuizDataManager>();
                // The second line has only nine fields. The whole table is rejected, and the first
                // question comes back as 4択テスト。 instead of Q1.
                System.IO.File.WriteAllText(csv, "1,1,1,t,1,Q1,A,B,C,D,1\n2,1,1,t,1,Q2,A,B,C\n");
                other.LoadTutorialQuizTable(TutorialQuizDataManager.TutorialBattle.Battle01);
                other.RequestDownload(0, false, list => got = list, null);
                Assert.Equal("4択テスト。", got[0].question);
            }
            finally
            {
                System.IO.File.WriteAllText(csv, kept);
            }
        }

        [Fact]
        public void TheGenreCountdownDrainsEachSecondAndCallsBackAtTheEnd()
        {
            Player.Program.Start();
            SceneManager.LoadScene("Quiz");
            Assert.True(RunUntil(() => Object.FindObjectOfType<SelectGenreDownTimer>() != null));
            // Half a second is run so the timer's scene objects have started before the callback
            // is added.
            Run(0.5f);
            var timer = Object.FindObjectOfType<SelectGenreDownTimer>();
            bool timedOut = false;
            timer.AddTimeOutCallback(() => timedOut = true);
            timer.StartCountdown();
            Run(6.5f);
            // After 6.5 of the countdown, the number is still shown and the circle is between 0.3
            // and 0.7 full, so the countdown is longer than 6.5. The callback must then fire
            // within a further 10.
            Assert.True(timer.numberImage.enabled);
            Assert.InRange(timer.circleImage.fillAmount, 0.3f, 0.7f);
            Assert.False(timedOut);
            Assert.True(RunUntil(() => timedOut, 10f));
        }
    }
}
