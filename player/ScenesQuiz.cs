// The quiz scenes: `Quiz` (a battle's quiz rounds with quizzes from the server) and
// `QuizTutorial` (the first tutorial battle, quizzes from FirstBattleQuizTable), each with the
// genre countdown and the answer-board prototype beside them. Blank placeholders, as the scene's
// prefabs would hold them; each answer button's OnClick calls QuizSequence.OnAnswerSelected.
using Circle;
using Circle.MainGame;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>
        /// The plain quiz scene sets no tutorial battle and no tutorial process.
        /// </summary>
        static void Quiz()
        {
            QuizScene(TutorialQuizDataManager.TutorialBattle.None, TutorialProcessType.None);
        }

        static void QuizTutorial()
        {
            // The tutorial scene uses Battle01 and starts at its first answer-select step.
            QuizScene(TutorialQuizDataManager.TutorialBattle.Battle01, TutorialProcessType.Battle01AnswerSelect01);
        }

        static void QuizScene(TutorialQuizDataManager.TutorialBattle battle, TutorialProcessType process)
        {
            // All six components sit on the one MainGame object, so each GetComponent below finds
            // its component on root.
            var root = Root("MainGame", typeof(MainGame), typeof(TutorialProcessManager), typeof(BattleStartAction),
                typeof(QuizClient), typeof(RemoteQuizDataManager), typeof(TutorialQuizDataManager));
            var main = root.GetComponent<MainGame>();
            var start = root.GetComponent<BattleStartAction>();
            start.tutorialBattle = battle;
            // The chained assignment hands the same TutorialQuizDataManager to both
            // BattleStartAction and MainGame.
            start.tutorialQuizDataManager = main.tutorialQuizDataManager = root.GetComponent<TutorialQuizDataManager>();
            root.GetComponent<TutorialProcessManager>().process = process;
            main.remoteQuizDataManager = root.GetComponent<RemoteQuizDataManager>();
            // These two MainGame members are set by name through Set rather than as fields.
            Set(main, "tutorialProcessManager", root.GetComponent<TutorialProcessManager>());
            Set(main, "battleStartAction", start);
            // The number of arrows comes from the length of MainGame's playerArrows array, and
            // they are named arrow0 to arrow(n-1).
            for (int i = 0; i < main.playerArrows.Length; i++)
                main.playerArrows[i] = Child(root, "arrow" + i);

            var quiz = Child(root, "QuizSequence", typeof(QuizSequence)).GetComponent<QuizSequence>();
            main.quizSequence = quiz;
            quiz.quizParamData = new QuizParamData();
            // MainGameData is a ScriptableObject created in memory; QuizParamData is created with
            // new.
            quiz.mainGameData = ScriptableObject.CreateInstance<MainGameData>();
            quiz.effectSkillAnswerPrefab = Engine.NewAsset("EffectSkillAnswer");

            quiz.titlePanel = Child(quiz.gameObject, "TitlePanel", typeof(CanvasGroup), typeof(QuizTitlePanel)).GetComponent<QuizTitlePanel>();
            // Ten number sprites are assigned before Fill runs on the title panel.
            quiz.titlePanel.numbers = Sprites(10);
            Fill(quiz.titlePanel);

            quiz.questionPanel = Child(quiz.gameObject, "QuestionPanel", typeof(QuizQuestionPanel)).GetComponent<QuizQuestionPanel>();
            var bar = Child(quiz.questionPanel.gameObject, "TimeBar", typeof(QuizTimebar)).GetComponent<QuizTimebar>();
            // The three frame images and the two speed objects are only created; of the time bar's
            // parts, just countDown is assigned here.
            foreach (var name in new[] { "timer_frame_blue", "timer_frame_green", "timer_frame_red" })
                Child(bar.gameObject, name, typeof(Image));
            Child(bar.gameObject, "timer_highspeed");
            Child(bar.gameObject, "timer_speed");
            bar.countDown = Child(bar.gameObject, "countDown", typeof(TextMeshProUGUI));
            quiz.questionPanel.timeBar = Fill(bar);
            Fill(quiz.questionPanel);

            // The button counts are 4, 6, 2 and 12, the last for the input panel. Each panel type
            // is paired with its own rule component on the same object.
            quiz.answer4PanelObject = AnswerPanel(quiz, "Answer4Panel", 4, typeof(QuizAnswerPanel), typeof(QuizAnswerRule));
            quiz.answer6PanelObject = AnswerPanel(quiz, "Answer6Panel", 6, typeof(QuizAnswer6Panel), typeof(QuizAnswer6Rule));
            quiz.answer2PanelObject = AnswerPanel(quiz, "Answer2Panel", 2, typeof(QuizAnswer2Panel), typeof(QuizAnswer2Rule));
            quiz.answerInputPanelObject = AnswerPanel(quiz, "AnswerInputPanel", 12, typeof(QuizAnswerInputPanel), typeof(QuizAnswerInputRule));
            // CharBoard is added to the input panel after AnswerPanel has already hidden it, so it
            // is created under an inactive object.
            quiz.answerInputPanelObject.GetComponent<QuizAnswerInputPanel>().charBoardControl =
                Fill(Child(quiz.answerInputPanelObject, "CharBoard", typeof(QuizCharBoardControl)).GetComponent<QuizCharBoardControl>());

            quiz.resultPanel = Child(quiz.gameObject, "ResultPanel", typeof(QuizResultPanel)).GetComponent<QuizResultPanel>();
            quiz.resultPanel.criticalEffectPrefab = Engine.NewAsset("CriticalEffect");
            Fill(quiz.resultPanel);
            quiz.turnText = Fill(Child(quiz.gameObject, "TurnText", typeof(TurnText)).GetComponent<TurnText>());

            // The genre timer and the answer board are separate roots, not children of MainGame.
            var timer = Root("SelectGenreDownTimer", typeof(SelectGenreDownTimer)).GetComponent<SelectGenreDownTimer>();
            timer.numberSprites = Sprites(10);
            Fill(timer);

            var board = Root("AnswerBoard", typeof(AnswerBoardSequence)).GetComponent<AnswerBoardSequence>();
            // The number of item buttons comes from AnswerBoardSequence's itemButtons array, and
            // button i gets the enum value cast from i, so item2 carries ItemIndex 2.
            for (int i = 0; i < board.itemButtons.Length; i++)
            {
                var item = Child(board.gameObject, "item" + i, typeof(Button), typeof(AnswerItemButton)).GetComponent<AnswerItemButton>();
                item.itemIndex = (AnswerBoardSequence.ItemIndex)i;
                board.itemButtons[i] = Fill(item);
            }
            Fill(board);
            // Fill(main) runs last, after Battle(main) has worked on it.
            Battle(main);
            Fill(main);
        }

        /// <summary>An answer panel with its rule and that many buttons, each with a label.</summary>
        static GameObject AnswerPanel(QuizSequence quiz, string name, int buttons, System.Type panelType, System.Type ruleType)
        {
            var go = Child(quiz.gameObject, name, panelType, ruleType);
            // GetComponent<QuizAnswerPanel> is used for every panel type, so it only works when
            // panelType is QuizAnswerPanel or derives from it. Otherwise panel is null and the
            // next line throws.
            var panel = go.GetComponent<QuizAnswerPanel>();
            panel.answerButtons = new Button[buttons];
            for (int i = 0; i < buttons; i++)
            {
                // position copies i so each lambda captures its own value. Captured directly, the
                // shared loop variable would already equal buttons when a click happens, so every
                // button of a 4-button panel would pass 4.
                int position = i;
                panel.answerButtons[i] = Child(go, "button" + i, typeof(Image), typeof(Button)).GetComponent<Button>();
                Child(panel.answerButtons[i].gameObject, "label", typeof(TextMeshProUGUI));
                panel.answerButtons[i].onClick.AddListener(() => quiz.OnAnswerSelected(position));
            }
            // The panel is hidden only after all of its buttons have been built.
            go.SetActive(false);
            return go;
        }

        static Sprite[] Sprites(int count)
        {
            var sprites = new Sprite[count];
            for (int i = 0; i < count; i++)
                sprites[i] = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
            return sprites;
        }
    }
}
