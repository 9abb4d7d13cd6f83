/*
 * Runs one quiz round of the main game as a state machine driven from Update. StartQuiz picks the
 * answer panel and rule components for the record's style, and the round then moves through player
 * sync (multiplayer only), frame-in, question display, answer waiting, judgment, a correct or
 * incorrect result, frame-out and hide. Answer logic is handed to the selected IQuizAnswerRule,
 * per-player results and scores live in quizParamData, and player slot mappings come from the
 * parallel arrays in mainGameData. Coroutines and result-panel callbacks advance the timed states,
 * and a battle-clear flag can cut the round short through BattleClearInterrput. IsQuizTurnFinished
 * turns true once the round has left the screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Gamelogic;
using Circle.MainGame;

/// <summary>
/// クイズシーン全般の処理
/// </summary>
namespace Circle
{
    /// <summary>
    /// Awake must run before StartQuiz is called, because Awake creates the state machine that
    /// StartQuiz and every state handler write to.
    /// </summary>
    public class QuizSequence : MonoBehaviour, IQuizSequence
    {
        /// <summary>
        /// Panels assigned in the inspector. questionPanel also owns the TimeBar, and every timer,
        /// pause and countdown-sound call in this class goes through it.
        /// </summary>
        public QuizTitlePanel titlePanel;
        public QuizQuestionPanel questionPanel;
        /// <summary>
        /// Each answer panel object carries both an IQuizAnswerPanel and an IQuizAnswerRule.
        /// StartQuiz picks one object by QuizStyle (option_4, numbers_6, yesno, input), and
        /// EnterHide hides all four.
        /// </summary>
        public GameObject answer4PanelObject;
        public GameObject answer6PanelObject;
        public GameObject answer2PanelObject;
        public GameObject answerInputPanelObject;
        public QuizResultPanel resultPanel;

        /// <summary>
        /// StartQuiz overwrites this from the game mode, so the serialized default matters only
        /// before the first round. Its integer value is used as the number of result slots in
        /// UpdateWaitAnswer and IsAllCorrectAnswer.
        /// </summary>
        public SelectGenreSequence.PlayerEntryMode PlayerEntryNum { get { return playerEntryNum; } }
        [SerializeField]
        SelectGenreSequence.PlayerEntryMode playerEntryNum = SelectGenreSequence.PlayerEntryMode.Single1P;
        /// <summary>
        /// Holds the current QuizRecord and the per-player result, critical and answer-time arrays
        /// that the states read and update.
        /// </summary>
        public QuizParamData quizParamData;
        /// <summary>
        /// PlayerIndex, ProxyIndex and CharacterType are read as parallel arrays indexed by entry
        /// slot, with PlayerIndex mapping a slot to its player number.
        /// </summary>
        public MainGameData mainGameData;

        public int RoundNo { get { return roundNo; } }
        /// <summary>
        /// Falls back to 1000 when no question panel is assigned.
        /// </summary>
        public float LocalAnswerTime
        {
            get
            {
                return questionPanel != null
                    ? questionPanel.TimeBar.AnswerTime
                    : 1000f;
            }
        }

        public GameObject EffectSkillAnswerPrefab { get { return effectSkillAnswerPrefab; } }

        /// <summary>
        /// StartQuiz clears this. It is set when FrameOut is left, or directly when a battle clear
        /// interrupts the frame-in, so callers can poll it to learn that the round is over.
        /// </summary>
        public bool IsQuizTurnFinished { get { return isQuizTurnFinished; } private set { isQuizTurnFinished = value;  } }
        public TurnText turnText;

        /// <summary>
        /// Both this and BattleStartAction read through the MainGame singleton on each access, so
        /// they can only be used while that instance exists.
        /// </summary>
        public TutorialProcessManager TutorialProcessManager
        {
            get
            {
                return SingletonMonoBehaviour<MainGame.MainGame>.Instance.TutorialProcessManager;
            }
        }

        public BattleStartAction BattleStartAction
        {
            get
            {
                return SingletonMonoBehaviour<MainGame.MainGame>.Instance.BattleStartAction;
            }
        }

        public bool IsTimerCountdownPauseRequest { get { return isTimeCountdownPauseRequest; } set { isTimeCountdownPauseRequest = value; } }

        /// <summary>
        /// Cue names passed to SoundManager.Play. EnterResultCorrect also plays two literal cue
        /// names for critical results.
        /// </summary>
        public const string SeQuestion = "se_quiz_02";
        public const string SeCorrect = "se_quiz_04";
        public const string SeIncorrect = "se_quiz_07";
        public const string SeOk = "se_ok_02";

        public const int HighCriticalThreshold = 4000;
        public const int CriticalThreshold = 8000;

        /// <summary>
        /// Seconds the time bar is reset to by ResetCountdownTimer.
        /// </summary>
        public const float TimebarStartSec = 20f;
        /// <summary>
        /// Value that InitializeLastAnswerTime writes into every player's last answer time.
        /// </summary>
        public const int InitialAnswerTime = 1000000;
        public const int TimeOutAnswerTime = 20000;

        /// <summary>
        /// Seconds waited after frame-in before the question appears, and after frame-out before
        /// everything is hidden.
        /// </summary>
        const float FrameInActionTime = 1.2f;
        const float FrameOutActionTime = 0.5f;
        /// <summary>
        /// Hold time before frame-out once the correct answer is shown: none after a correct round,
        /// two seconds after an incorrect one.
        /// </summary>
        const float ResultCorrectDisplayTime = 0f;
        const float ResultIncorrectDisplayTime = 2f;

        public static string ActiveSceneName()
        {
            return SceneManager.GetActiveScene().name;
        }

        /// <summary>
        /// Swaps each position, in place, with a random index anywhere in the array. An empty array
        /// is left untouched.
        /// </summary>
        public static void Shuffle(int[] deck)
        {
            for (int i = 0; i < deck.Length; i++)
            {
                int temp = deck[i];
                int randomIndex = UnityEngine.Random.Range(0, deck.Length);
                deck[i] = deck[randomIndex];
                deck[randomIndex] = temp;
            }
        }

        /// <summary>
        /// Same in-place swap loop as the int overload, for any element type.
        /// </summary>
        public static void Shuffle<T>(T[] deck)
        {
            for (int i = 0; i < deck.Length; i++)
            {
                T temp = deck[i];
                int randomIndex = UnityEngine.Random.Range(0, deck.Length);
                deck[i] = deck[randomIndex];
                deck[randomIndex] = temp;
            }
        }

        /// <summary>
        /// Weighted random pick. It draws a point in [0, total] and walks the weights, subtracting
        /// each one until the point falls inside a weight. With {1, 3}, total is 4; a draw of 2.5
        /// skips index 0 (2.5 is not below 1, leaving 1.5), and index 1 is returned because 1.5
        /// &lt; 3.
        /// </summary>
        public static int Choose(float[] probs)
        {
            float total = 0;
            foreach (float elem in probs)
            {
                total += elem;
            }
            float randomPoint = UnityEngine.Random.Range(0f, total);
            for (int i = 0; i < probs.Length; i++)
            {
                if (randomPoint < probs[i])
                {
                    return i;
                }
                else
                {
                    randomPoint -= probs[i];
                }
            }
            // Reached when the draw equals the total, since Unity's float Random.Range can return
            // its maximum. An empty array gives -1.
            return probs.Length - 1;
        }

        /// <summary>
        /// Stops only the countdown sound, and only while this object is active. OnRetire does the
        /// same.
        /// </summary>
        public void OnDisbandGame()
        {
            if (IsShowPanel())
            {
                questionPanel.TimeBar.StopCountdownSE();
            }
        }

        public void OnRetire()
        {
            if (IsShowPanel())
            {
                questionPanel.TimeBar.StopCountdownSE();
            }
        }

        /// <summary>
        /// States of one round. SyncPlayer is entered only in multiplayer. BattleClearInterrput is
        /// a pass-through that redirects to FrameOut or Hide depending on prevState.
        /// </summary>
        public enum State
        {
            SyncPlayer,
            FrameIn,
            QuestionIn,
            WaitAnswer,
            WaitJudgment,
            ResultCorrect,
            ResultIncorrect,
            FrameOut,
            Hide,
            BattleClearInterrput,
        }

        /// <summary>
        /// Returns the first four buttons of the four-option panel whatever the current style is,
        /// so that panel must hold at least four.
        /// </summary>
        public GameObject[] GetAnswerButtonItems()
        {
            var panel = answer4PanelObject.GetComponent<QuizAnswerPanel>();
            var answerButtons = new GameObject[]
            {
                panel.answerButtons[0].gameObject,
                panel.answerButtons[1].gameObject,
                panel.answerButtons[2].gameObject,
                panel.answerButtons[3].gameObject,
            };
            return answerButtons;
        }


        /// <summary>
        /// Hides every assigned button on the four-option panel. ShowAnswerButtonItemsForTutorial
        /// below reverses this and skips null slots the same way.
        /// </summary>
        public void HideAnswerButtonItemsForTutorial()
        {
            var panel = answer4PanelObject.GetComponent<QuizAnswerPanel>();
            for (int i = 0; i < panel.answerButtons.Length; ++i)
            {
                if (panel.answerButtons[i] != null)
                {
                    panel.answerButtons[i].gameObject.SetActive(false);
                }
            }
        }

        public void ShowAnswerButtonItemsForTutorial()
        {
            var panel = answer4PanelObject.GetComponent<QuizAnswerPanel>();
            for (int i = 0; i < panel.answerButtons.Length; ++i)
            {
                if (panel.answerButtons[i] != null)
                {
                    panel.answerButtons[i].gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Does nothing outside the tutorial or outside battle tutorial 01. At progress counts 9
        /// and 19 the answer buttons are shown again and the tutorial process moves to
        /// Battle01AnswerSelect01. Other counts are ignored.
        /// </summary>
        public void DoTutorialActionOnAnswerSelected()
        {
            if (!TutorialProcessManager.GetIsTutorialProcess())
            {
                return;
            }
            if (BattleStartAction.IsBattleTutorial01())
            {
                switch (BattleStartAction.progressCount)
                {
                    case 9:
                        ShowAnswerButtonItemsForTutorial();
                        TutorialProcessManager.GotoNextProcess(TutorialProcessType.Battle01AnswerSelect01);
                        break;
                    case 19:
                        ShowAnswerButtonItemsForTutorial();
                        TutorialProcessManager.GotoNextProcess(TutorialProcessType.Battle01AnswerSelect01);
                        break;
                }
            }
        }

        /// <summary>
        /// At progress count 10 the tutorial quiz moves to Step2. At 20 it moves to Step3 and the
        /// tutorial process is set to None. EnterResultCorrect calls this first, so it runs only on
        /// a correct result.
        /// </summary>
        public void DoTutorialActionOnEnterResultCorrect()
        {
            if (!TutorialProcessManager.GetIsTutorialProcess())
            {
                return;
            }
            if (BattleStartAction.IsBattleTutorial01())
            {
                switch (BattleStartAction.progressCount)
                {
                    case 10:
                        BattleStartAction.ChangeTutorialQuizStep(TutorialQuizDataManager.QuizStep.Step2);
                        break;
                    case 20:
                        BattleStartAction.ChangeTutorialQuizStep(TutorialQuizDataManager.QuizStep.Step3);
                        TutorialProcessManager.GotoNextProcess(TutorialProcessType.None);
                        break;
                }
            }
        }

        public UnityEngine.GameObject effectSkillAnswerPrefab;

        public enum SkillAnswerStatus
        {
            None,
            Requested,
            Done,
        }
        /// <summary>
        /// Skill answer state for the current round. It stays None until OnAnswerSkillUsed marks it
        /// Requested, becomes Done once UpdateWaitAnswer has applied it, and returns to None when
        /// the answering phase ends. IsAnswerSkillAvailable is true only in None, so a round allows
        /// one skill answer.
        /// </summary>
        SkillAnswerStatus skillStatus;

        Gamelogic.StateMachine<State> stateMachine;
        /// <summary>
        /// State that was current when a battle clear was detected. EnterBattleClearInterrupt reads
        /// it to decide where to go next.
        /// </summary>
        State prevState = State.Hide;

        /// <summary>
        /// Vibrates only in multiplayer, and only when the saved multiplayer-vibration setting is
        /// on.
        /// </summary>
        public static void StartVibration()
        {
            if (GameManager.Instance.IsSingleplayMode())
            {
                return;
            }
            if (!UserDataLoader.SaveData.IsMultiPlayVibration)
            {
                return;
            }
            Handheld.Vibrate();
        }

        bool isQuizTurnFinished = false;
        bool isTimeCountdownPauseRequest = false;

        /// <summary>
        /// StartQuiz chooses these from the record's style and leaves them null for an unsupported
        /// style. The state handlers call through them, so StartQuiz must run before the round
        /// starts.
        /// </summary>
        IQuizAnswerPanel curAnswerPanel;
        IQuizAnswerRule curAnswerRule;
        /// <summary>
        /// Copied from quizParamData in StartQuiz, then passed to the title animation and to
        /// ApplyQuizSelectStatus.
        /// </summary>
        int roundNo = 0;
        /// <summary>
        /// OnBattleCleared sets this and StartQuiz clears it. It is checked on entry to FrameIn and
        /// QuestionIn, on every frame in WaitAnswer, and in FrameOut to skip showing the answer.
        /// </summary>
        bool isBattleCleared = false;

        public void InitializeQuizResultScores()
        {
            quizParamData.InitializeQuizResultScores();
        }

        /// <summary>
        /// External pauses and skill-answer pauses reach the time bar through different request
        /// methods (ExternalPauseRequest and SkillAnswerPauseRequest). Each Pause call should be
        /// matched with the Unpause of the same kind.
        /// </summary>
        public void Pause()
        {
            questionPanel.TimeBar.ExternalPauseRequest(QuizTimebar.PauseRequest.Pause);
        }

        public void Unpause()
        {
            questionPanel.TimeBar.ExternalPauseRequest(QuizTimebar.PauseRequest.Unpause);
        }

        public void PauseForSkillAnswer()
        {
            questionPanel.TimeBar.SkillAnswerPauseRequest(QuizTimebar.PauseRequest.Pause);
        }

        public void UnpauseForSkillAnswer()
        {
            questionPanel.TimeBar.SkillAnswerPauseRequest(QuizTimebar.PauseRequest.Unpause);
        }

        public void OnBattleCleared()
        {
            isBattleCleared = true;
        }

        /// <summary>
        /// Only the first request in a round is accepted. A repeat while Requested or Done is
        /// logged as a warning and ignored.
        /// </summary>
        public void OnAnswerSkillUsed()
        {
            if (skillStatus == SkillAnswerStatus.None)
            {
                skillStatus = SkillAnswerStatus.Requested;
            }
            else
            {
                UnityEngine.Debug.LogWarning("skillAnswer was requested or done!");
            }
        }

        /// <summary>
        /// IsShowPanel reports whether this GameObject is active, and the disband and retire
        /// handlers stop the countdown sound only while it is.
        /// </summary>
        public void HidePanel()
        {
            this.gameObject.SetActive(false);
        }

        public void ShowPanel()
        {
            this.gameObject.SetActive(true);
        }

        public bool IsShowPanel()
        {
            return this.gameObject.GetActive();
        }

        public bool IsAnswerSkillAvailable()
        {
            return skillStatus == SkillAnswerStatus.None;
        }

        /// <summary>
        /// Prepares and starts a round. It selects panel and rule, resets selections and the turn
        /// indicator, hands the style to the time bar, clears the finished and battle-clear flags,
        /// and finally sets the first state of the round.
        /// </summary>
        public void StartQuiz()
        {
            // Single play always counts as one entry (Single1P); every other mode is treated as
            // Solo4P.
            playerEntryNum = GameManager.Instance.IsSingleplayMode()
                ? SelectGenreSequence.PlayerEntryMode.Single1P
                : SelectGenreSequence.PlayerEntryMode.Solo4P;

            roundNo = quizParamData.RoundNo;

            QuizRecord record = quizParamData.LastQuizRecord;

            // numbers_6 and input show the turn text, while option_4 and yesno hide it. An
            // unsupported style logs an error and leaves no panel or rule.
            switch (record.style)
            {
                case QuizStyle.numbers_6:
                    {
                        curAnswerPanel = answer6PanelObject.GetComponent<IQuizAnswerPanel>();
                        curAnswerRule = answer6PanelObject.GetComponent<IQuizAnswerRule>();
                        if (turnText != null)
                        {
                            turnText.enabled = true;
                        }
                    }
                    break;
                case QuizStyle.option_4:
                    {
                        curAnswerPanel = answer4PanelObject.GetComponent<IQuizAnswerPanel>();
                        curAnswerRule = answer4PanelObject.GetComponent<IQuizAnswerRule>();
                        if (turnText != null)
                        {
                            turnText.enabled = false;
                        }
                    }
                    break;
                case QuizStyle.yesno:
                    {
                        curAnswerPanel = answer2PanelObject.GetComponent<IQuizAnswerPanel>();
                        curAnswerRule = answer2PanelObject.GetComponent<IQuizAnswerRule>();
                        if (turnText != null)
                        {
                            turnText.enabled = false;
                        }
                    }
                    break;
                case QuizStyle.input:
                    {
                        curAnswerPanel = answerInputPanelObject.GetComponent<IQuizAnswerPanel>();
                        curAnswerRule = answerInputPanelObject.GetComponent<IQuizAnswerRule>();
                        if (turnText != null)
                        {
                            turnText.enabled = true;
                        }
                    }
                    break;
                default:
                    {
                        UnityEngine.Debug.LogError("unsupported style : " + record.style.ToString());
                        curAnswerPanel = null;
                        curAnswerRule = null;
                        if (turnText != null)
                        {
                            turnText.enabled = false;
                        }
                    }
                    break;
            }

            // Must follow the switch, because it calls into the rule chosen there.
            ResetPlayerSelected();
            HidePlayerTurnIndicator();

            questionPanel.TimeBar.LastQuizStyle = record.style;
            IsQuizTurnFinished = false;

            isBattleCleared = false;

            // Multiplayer starts at SyncPlayer so that every client reaches the quiz scene before
            // the frame-in.
            stateMachine.CurrentState = GameManager.Instance.IsSingleplayMode()
                ? State.FrameIn
                : State.SyncPlayer;
        }

        /// <summary>
        /// True when at least one player's last result is Yes. An empty results array gives false.
        /// </summary>
        public bool IsCorrectAnswer()
        {
            bool correctAnswerExists = false;
            for (int i = 0; i < quizParamData.LastAnswerResults.Length; i++)
            {
                if (quizParamData.LastAnswerResults[i] == QuizYesNo.Yes)
                {
                    correctAnswerExists = true;
                    break;
                }
            }
            return correctAnswerExists;
        }

        public void OnAnswerSelected(int answerNo)
        {
            curAnswerRule.OnAnswerSelected(answerNo);
        }

        public void SetPlayerSelectResult(int playerNo, int buttonPos, int answerTime)
        {
            curAnswerRule.SetPlayerSelectResult(playerNo, buttonPos, answerTime);
        }

        public void ResetPlayerSelected()
        {
            curAnswerRule.ResetPlayerSelected();
        }

        public int GetSelfPlayerNo()
        {
            // index : Index of PlayerEntry. 0~3 = P1~P4
            // playerNo : index of quest data. 0~2 friend, 3~5 offerWall

            // SinglePlay player index = 0.
            if (playerEntryNum == SelectGenreSequence.PlayerEntryMode.Single1P)
            {
                return 0;
            }

            // 自分のプレイヤー番号を返す
            int selfPlayerNo = mainGameData.PlayerIndex[0];

            // In multiplayer, entry slot 0 is taken as the local player.
            return selfPlayerNo;
        }

        /// <summary>
        /// A cover player is any other entry slot whose ProxyIndex equals selfPlayerNo; the first
        /// one's player number is returned. With PlayerIndex {3,0,4,1} and ProxyIndex {3,3,4,1},
        /// self 3 is at slot 0 and slot 1 has proxy 3, so 0 is returned. Returns -1 when self has
        /// no slot or nobody covers. The loop reads PlayerIndex at ProxyIndex positions, so both
        /// arrays must have the same length.
        /// </summary>
        public int FindCoverPlayerNo(int selfPlayerNo)
        {
            var selfIndex = Array.IndexOf(mainGameData.PlayerIndex, selfPlayerNo);
            
            // Not found self index
            if (selfIndex < 0)
            {
                return -1;
            }
            
            for (int i = 0; i < mainGameData.ProxyIndex.Length; i++)
            {
                if (i != selfIndex && selfPlayerNo == mainGameData.ProxyIndex[i])
                {
                    return mainGameData.PlayerIndex[i];
                }
            }
            return -1;
        }

        /// <summary>
        /// Same search, but it keeps scanning past cover players that fail matchFunc and returns
        /// the first one that passes, or -1.
        /// </summary>
        public int FindCoverPlayerNo(int selfPlayerNo, Predicate<int> matchFunc)
        {
            var selfIndex = Array.IndexOf(mainGameData.PlayerIndex, selfPlayerNo);
            
            // Not found self index
            if (selfIndex < 0)
            {
                return -1;
            }
            
            for (int i = 0; i < mainGameData.ProxyIndex.Length; i++)
            {
                var coverPlayerNo = mainGameData.PlayerIndex[i];
                if (i != selfIndex && selfPlayerNo == mainGameData.ProxyIndex[i])
                {
                    if (matchFunc(coverPlayerNo))
                    {
                        return coverPlayerNo;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Calls applyFunc once for every cover player, in slot order. Nothing happens when self
        /// has no slot or applyFunc is null.
        /// </summary>
        public void ApplyCoverPlayers(int selfPlayerNo, Action<int> applyFunc)
        {
            var selfIndex = Array.IndexOf(mainGameData.PlayerIndex, selfPlayerNo);
            
            // Not found self index
            if (selfIndex < 0 || applyFunc == null)
            {
                return;
            }
            
            for (int i = 0; i < mainGameData.ProxyIndex.Length; i++)
            {
                if (i != selfIndex && selfPlayerNo == mainGameData.ProxyIndex[i])
                {
                    applyFunc(mainGameData.PlayerIndex[i]);
                }
            }
        }

        public int GetPlayerCharacterType(int playerNo)
        {
            // mainGameData.PlayerIndex : MainGame Player entry index, 0-3
            // playerNo : CharacterData QuestHelper ID order index, 0-5

            var index = Array.IndexOf(mainGameData.PlayerIndex, playerNo);
            if (index < 0)
            {
                Debug.LogErrorFormat("Illegal PlayerNo:{0}", playerNo);
                return 2;  // 仮の値
            }
            // CharacterType is indexed by entry slot, not by player number.
            var playerType = mainGameData.CharacterType[index];

            return playerType;
        }

        /// <summary>
        /// Returns the player number recorded as acting for playerNo's slot. Logs an error and
        /// returns -1 when playerNo has no slot.
        /// </summary>
        public int FindProxyPlayerNo(int playerNo)
        {
            var index = Array.IndexOf(mainGameData.PlayerIndex, playerNo);
            if (index < 0)
            {
                Debug.LogErrorFormat("Illegal PlayerNo:{0}", playerNo);
                return -1;
            }
            var proxyPlayerNo = mainGameData.ProxyIndex[index];

            return proxyPlayerNo;
        }

        public void UpdatePlayerTurnIndicator(int playerNo)
        {
            // 操作プレイヤーを画面上で矢印表示する
            if (playerEntryNum != SelectGenreSequence.PlayerEntryMode.Single1P)
            {
                int entryIndex = Array.IndexOf(mainGameData.PlayerIndex, playerNo);
                if (entryIndex >= 0)
                {
                    // 表示するのはエントリーしているプレイヤーのみ
                    MainGame.MainGame.Instance.SetArrow(entryIndex);
                }
            }

            // ターン表示
            if (turnText != null)
            {
                // In multiplayer the text reads あなた ("you") when the turn belongs to the local
                // player, to the first cover player found for the local player, or to a slot the
                // local player acts for. Otherwise it shows the name of the quest player at the
                // turn's proxy number.
                if (!GameManager.Instance.IsSingleplayMode())
                {
                    var selfPlayerNo = GetSelfPlayerNo();
                    var coverPlayerNo = FindCoverPlayerNo(selfPlayerNo);
                    var proxyPlayerNo = FindProxyPlayerNo(playerNo);
                    if (playerNo == selfPlayerNo || playerNo == coverPlayerNo || proxyPlayerNo == selfPlayerNo)
                    {
                        turnText.StartAction("あなた", true);
                    }
                    else
                    {
                        var helperDetail = GameManager.Instance.GameData.questPlayers[proxyPlayerNo];
                        turnText.StartAction(helperDetail.name, false);
                    }
                }
            }
        }

        public void HidePlayerTurnIndicator()
        {
            // 操作プレイヤー表示を消す
            MainGame.MainGame.Instance.SetArrow(-1);

            // ターン表示
            if (turnText != null)
            {
                turnText.Hide();
            }
        }

        /// <summary>
        /// Time bar timeout callback registered in EnterWaitAnswer. It closes the core menu and the
        /// skill dialog before letting the rule apply its timeout handling.
        /// </summary>
        public void OnTimeOut()
        {
            CloseCoreGameMenu();
            MainGame.MainGame.Instance.CloseSkillDialog();
            curAnswerRule.HandleTimeOut();
        }

        public void ResetCountdownTimer()
        {
            questionPanel.TimeBar.Reset(TimebarStartSec);
        }

        public void StartCountdownTimer()
        {
            questionPanel.TimeBar.StartCountdown();
        }

        public void StopCountdownTimer()
        {
            questionPanel.TimeBar.StopCountdown();
        }

        public void InitializeLastAnswerTime()
        {
            quizParamData.InitializeLastAnswerTimes(InitialAnswerTime);
        }

        public void UpdateQuizAnswerTime(int playerNo, int answerTimeMs)
        {
            quizParamData.UpdateLastAnswerTime(playerNo, answerTimeMs);
        }

        /// <summary>
        /// Registers enter, update and leave handlers for each state; a null slot means the state
        /// has no handler of that kind. WaitJudgment works only in its update handler, and several
        /// states advance only from coroutines or callbacks.
        /// </summary>
        void Awake()
        {
            stateMachine = new StateMachine<State>();
            stateMachine.AddState(State.SyncPlayer, EnterSyncPlayer, null, null);
            stateMachine.AddState(State.FrameIn, EnterFrameIn, null, LeaveFrameIn);
            stateMachine.AddState(State.QuestionIn, EnterQuestionIn, null, null);
            stateMachine.AddState(State.WaitAnswer, EnterWaitAnswer, UpdateWaitAnswer, LeaveWaitAnswer);
            stateMachine.AddState(State.WaitJudgment, null, UpdateWaitJudgment, null);
            stateMachine.AddState(State.ResultCorrect, EnterResultCorrect, null, null);
            stateMachine.AddState(State.ResultIncorrect, EnterResultIncorrect, null, null);
            stateMachine.AddState(State.FrameOut, EnterFrameOut, null, LeaveFrameOut);
            stateMachine.AddState(State.Hide, EnterHide, null, null);
            stateMachine.AddState(State.BattleClearInterrput, EnterBattleClearInterrupt, null, null);
        }

        /// <summary>
        /// Starts hidden, so no panel shows until StartQuiz. prevState returns to its default as
        /// well.
        /// </summary>
        void Start()
        {
            prevState = State.Hide;
            stateMachine.CurrentState = State.Hide;
        }

        void Update()
        {
            // Runs the current state's update handler each frame. Only WaitAnswer and WaitJudgment
            // have one.
            stateMachine.Update();
        }

        void UpdateAnswerButtonPlayerSelectedStatus()
        {
            curAnswerRule.UpdateAnswerButtonPlayerSelectedStatus();
        }

        bool IsPlayerAnsweredAll()
        {
            return curAnswerRule.IsPlayerAnsweredAll();
        }

        void CheckAnswerAndUpdateResult()
        {
            curAnswerRule.CheckAnswerAndUpdateResult();
        }

        void UpdateQuizAverageAnswerTimes()
        {
            quizParamData.UpdateAverageAnswerTime();
        }

        void UpdateAccumulateCorrectAnswerTimes()
        {
            quizParamData.UpdateAccumulateCorrectAnswerTimes();
        }

        void UpdateQuizAnswerCounts()
        {
            quizParamData.UpdateQuizAnswerCounts();
        }

        void UpdateAnswerButtonPressedCounts()
        {
            curAnswerRule.UpdateAnswerButtonPressedCounts();
        }

        bool CheckSkillAnswerRequest()
        {
            return skillStatus == SkillAnswerStatus.Requested;
        }

        /// <summary>
        /// Applies the requested skill answer through the rule with the effect prefab and marks it
        /// Done, so a second request in the same round is rejected.
        /// </summary>
        void DoSkillAnswer()
        {
            curAnswerRule.DoSkillAnswer(effectSkillAnswerPrefab);
            skillStatus = SkillAnswerStatus.Done;
        }

        /// <summary>
        /// Single play skips the sync and goes straight to FrameIn.
        /// </summary>
        void EnterSyncPlayer()
        {
            if (GameManager.Instance.IsSingleplayMode())
            {
                stateMachine.CurrentState = State.FrameIn;
                return;
            }

            StartCoroutine(SyncPlayer());
        }

        /// <summary>
        /// Waits a frame, announces entry to the quiz, waits another frame, then polls each frame
        /// until every player reports the same quiz scene. It then clears those flags and moves to
        /// FrameIn. There is no time limit, so the round waits as long as any player has not
        /// arrived.
        /// </summary>
        IEnumerator SyncPlayer()
        {
            yield return null;
            QuizClient.Instance.WriteLogPoint(PhotonLogger.LogPoint.SygnifyEnterQuiz);
            QuizClient.Instance.SygnifyEnterQuiz();

            yield return null;
            QuizClient.Instance.WriteLogPoint(PhotonLogger.LogPoint.SyncEnterQuiz);
            while (!QuizClient.Instance.IsAllPlayerSameQuizScene())
            {
                yield return null;
            }
            QuizClient.Instance.ClearAllPlayerQuizPlaceFlag();

            stateMachine.CurrentState = State.FrameIn;
        }

        /// <summary>
        /// When the battle was already cleared, the panels are never shown and the interrupt sends
        /// the round on from here.
        /// </summary>
        void EnterFrameIn()
        {
            if (isBattleCleared)
            {
                prevState = stateMachine.CurrentState;
                stateMachine.CurrentState = State.BattleClearInterrput;
                return;
            }

            questionPanel.ShowPanel();
            questionPanel.StartFrameIn();
            SoundManager.Instance.Play(SeQuestion);

            titlePanel.ShowPanel();
            titlePanel.TitleIn(roundNo);

            curAnswerPanel.ShowPanel();
            curAnswerPanel.StartFrameIn();

            // The coroutine moves to QuestionIn after FrameInActionTime. The answer rate below is
            // shown as soon as the coroutine starts, without waiting.
            StartCoroutine(WaitFrameIn(FrameInActionTime));

            QuizRecord record = quizParamData.LastQuizRecord;
            questionPanel.ShowAnswerRate(record.answerRate);
        }

        IEnumerator WaitFrameIn(float waitSeconds)
        {
            yield return new WaitForSeconds(waitSeconds);
            stateMachine.CurrentState = State.QuestionIn;
        }

        /// <summary>
        /// The title stays up for its own 2.1 s show and fade; EnterHide hides it at the end of the round.
        /// </summary>
        void LeaveFrameIn()
        {
        }

        /// <summary>
        /// Fills in the question and answers, starts their entry animations on panel and rule, and
        /// then moves on to WaitAnswer within the same entry handler.
        /// </summary>
        void EnterQuestionIn()
        {
            if (isBattleCleared)
            {
                prevState = stateMachine.CurrentState;
                stateMachine.CurrentState = State.BattleClearInterrput;
                return;
            }

            SetupQuizQuestionAndAnswers();

            questionPanel.StartQuestionIn();

            curAnswerRule.StartQuestionIn();
            curAnswerPanel.StartQuestionIn();
            stateMachine.CurrentState = State.WaitAnswer;
        }

        /// <summary>
        /// Rule and panel are given the same record, so the answers that are judged match the ones
        /// displayed.
        /// </summary>
        void SetupQuizQuestionAndAnswers()
        {
            QuizRecord record = quizParamData.LastQuizRecord;
            questionPanel.SetQuestionText(record.question);

            curAnswerRule.SetupAnswers(record);
            curAnswerPanel.SetupAnswers(record);
        }

        /// <summary>
        /// Registers OnTimeOut and starts the countdown. LeaveWaitAnswer removes the callback
        /// again.
        /// </summary>
        void EnterWaitAnswer()
        {
            QuizClient.Instance.WriteLogPoint(PhotonLogger.LogPoint.WaitQuizAnswer);
            questionPanel.TimeBar.AddTimeOutCallback(OnTimeOut);
            StartCountdownTimer();
        }

        /// <summary>
        /// Each frame it pulls this round's network selections into the rule and refreshes the
        /// button markers. The answering phase ends when all players have answered or the battle
        /// was cleared; until then, a pending skill answer is applied.
        /// </summary>
        void UpdateWaitAnswer()
        {
            QuizClient.Instance.ApplyQuizSelectStatus(roundNo, SetPlayerSelectResult);

            UpdateAnswerButtonPlayerSelectedStatus();
            if (IsPlayerAnsweredAll() || isBattleCleared)
            {
                // Network selections and skill requests are reset, and skill status returns to
                // None, before leaving, so the next round starts with nothing pending.
                QuizClient.Instance.ResetQuizSelectResult();
                QuizClient.Instance.ResetActiveSkillRequest();
                skillStatus = SkillAnswerStatus.None;

                if (isBattleCleared)
                {
                    // through
                }
                else
                {
                    // Statistics are recorded, in this order after the answer check, only for a
                    // round that ended normally. None of it runs on a battle clear.
                    CheckAnswerAndUpdateResult();
                    UpdateAnswerButtonPressedCounts();
                    UpdateQuizAnswerCounts();
                    UpdateQuizAverageAnswerTimes();
                    UpdateAccumulateCorrectAnswerTimes();
                }

                questionPanel.CompleteQuestionText();

                StopCountdownTimer();
                HidePlayerTurnIndicator();

                // On a battle clear the state changes first, and then every entered slot's result
                // is forced to Yes. Later reads of IsCorrectAnswer and IsAllCorrectAnswer
                // therefore see every entered player as correct.
                if (isBattleCleared)
                {
                    prevState = stateMachine.CurrentState;
                    stateMachine.CurrentState = State.BattleClearInterrput;
                    for(int i= 0; i < (int)PlayerEntryNum; ++i)
                    {
                        quizParamData.LastAnswerResults[i] = QuizYesNo.Yes;
                    }
                }
                else
                {
                    stateMachine.CurrentState = State.WaitJudgment;
                }
            }
            else if (CheckSkillAnswerRequest())
            {
                DoSkillAnswer();
            }
        }

        void LeaveWaitAnswer()
        {
            // Removing the callback keeps a late time bar timeout from calling OnTimeOut after
            // answering is over.
            questionPanel.TimeBar.ClearTimeOutCallback();

            // スキル使用してなくても開かれている場合があるので常に閉じる必要がある
            if (!GameManager.Instance.IsSingleplayMode())
            {
                CloseCoreGameMenu();
            }
            HideCoreGameMenuButton();
        }

        void CloseCoreGameMenu()
        {
            MainGame.MainGame.Instance.CloseCoreGameMenu();
        }

        void HideCoreGameMenuButton()
        {
            MainGame.MainGame.Instance.HideCoreGameMenuButton();
        }

        void UpdateWaitJudgment()
        {
            // クイズが厳密に同時に回答された時の判定
            // 安全側に倒す
            bool timebarTimeOut = curAnswerRule.HandleWaitJudgment();
            // HandleWaitJudgment is polled every frame until it returns true. The skill dialog is
            // then disabled, and the rule's verdict chooses the result state.
            if (timebarTimeOut)
            {
                MainGame.MainGame.Instance.DisableSkillDialog();
                stateMachine.CurrentState = curAnswerRule.IsQuizAnswerCorrect()
                    ? State.ResultCorrect
                    : State.ResultIncorrect;
            }

            return;
        }

        /// <summary>
        /// Plays different cues for a High or Normal critical result of the local player and the
        /// plain correct cue otherwise. It then starts the result animation, whose completion
        /// callback moves the round to FrameOut.
        /// </summary>
        void EnterResultCorrect()
        {
            DoTutorialActionOnEnterResultCorrect();

            // Indexed by the local player number from GetSelfPlayerNo, so the array must cover
            // that number.
            var critical =
                quizParamData.LastCriticalResults[GetSelfPlayerNo()];

            switch (critical)
            {
                case QuizCritical.High:
                    SoundManager.Instance.Play("se_quiz_06");
                    break;
                case QuizCritical.Normal:
                    SoundManager.Instance.Play("se_quiz_05");
                    break;
                default:
                    SoundManager.Instance.Play(SeCorrect);
                    break;
            }

            resultPanel.ShowPanel();
            resultPanel.StartResultCorrectIn(critical, IsAllCorrectAnswer(), OnCompletedResultIn);

            curAnswerPanel.ShowPanel();
            curAnswerPanel.StartResultCorrectIn();
        }

        /// <summary>
        /// Unlike the correct path, no tutorial step or critical check runs here.
        /// </summary>
        void EnterResultIncorrect()
        {
            SoundManager.Instance.Play(SeIncorrect);

            resultPanel.ShowPanel();
            resultPanel.StartResultIncorrectIn(OnCompletedResultIn);

            curAnswerPanel.ShowPanel();
            curAnswerPanel.StartResultIncorrectIn();
        }

        /// <summary>
        /// Always false in single play. Only an explicit No in an entered slot fails the check, so
        /// any other result value counts as correct.
        /// </summary>
        bool IsAllCorrectAnswer()
        {
            if (GameManager.Instance.IsSingleplayMode())
            {
                return false;
            }

            for (int i = 0; i < (int)PlayerEntryNum; ++i)
            {
                if (quizParamData.LastAnswerResults[i] == QuizYesNo.No)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Result panel callback passed in both result states. It is the only way out of
        /// ResultCorrect and ResultIncorrect.
        /// </summary>
        void OnCompletedResultIn()
        {
            stateMachine.CurrentState = State.FrameOut;
        }

        void EnterFrameOut()
        {
            StartCoroutine(FrameOut());
        }

        /// <summary>
        /// After a normal round the correct answer is shown and held for 0 or 2 seconds, depending
        /// on the rule's verdict. After a battle clear this is skipped and the answer panel uses
        /// its battle-clear frame-out. Hide follows after FrameOutActionTime through a nested
        /// coroutine.
        /// </summary>
        IEnumerator FrameOut()
        {
            if (!isBattleCleared)
            {
                ShowCorrectAnswer();
                yield return new WaitForSeconds(curAnswerRule.IsQuizAnswerCorrect() ? ResultCorrectDisplayTime : ResultIncorrectDisplayTime);
            }

            questionPanel.StartFrameOut();

            if (isBattleCleared)
            {
                curAnswerPanel.StartFrameOutForBattleClear();
            }
            else
            {
                curAnswerPanel.StartFrameOut();
            }

            StartCoroutine(WaitFrameOut(FrameOutActionTime));
        }

        /// <summary>
        /// Only the numbers_6, input and yesno styles show an answer here, each from its concrete
        /// panel and rule components. Any other style shows nothing at this point.
        /// </summary>
        void ShowCorrectAnswer()
        {
            QuizRecord record = quizParamData.LastQuizRecord;
            switch (record.style)
            {
                case QuizStyle.numbers_6:
                    {
                        answer6PanelObject.GetComponent<QuizAnswer6Panel>().ShowCorrectAnswer(answer6PanelObject.GetComponent<QuizAnswer6Rule>().CorrectButtonMap);
                    }
                    break;
                case QuizStyle.input:
                    {
                        answerInputPanelObject.GetComponent<QuizAnswerInputPanel>().charBoardControl.ShowCorrectAnswer(answerInputPanelObject.GetComponent<QuizAnswerInputRule>().ModelAnswerText);
                    }
                    break;
                case QuizStyle.yesno:
                    {
                        answer2PanelObject.GetComponent<QuizAnswer2Panel>().ShowCorrectAnswer();
                    }
                    break;
            }
        }

        /// <summary>
        /// FrameOut is left when WaitFrameOut switches to Hide, so IsQuizTurnFinished turns true as
        /// hiding begins.
        /// </summary>
        void LeaveFrameOut()
        {
            IsQuizTurnFinished = true;
        }

        IEnumerator WaitFrameOut(float waitSeconds)
        {
            yield return new WaitForSeconds(waitSeconds);
            stateMachine.CurrentState = State.Hide;
        }

        /// <summary>
        /// Hides every answer panel, not just the current one, so it also works as the initial
        /// state set in Start, before any style was chosen.
        /// </summary>
        void EnterHide()
        {
            titlePanel.HidePanel();
            questionPanel.HidePanel();
            answer4PanelObject.GetComponent<IQuizAnswerPanel>().HidePanel();
            answer6PanelObject.GetComponent<IQuizAnswerPanel>().HidePanel();
            answer2PanelObject.GetComponent<IQuizAnswerPanel>().HidePanel();
            answerInputPanelObject.GetComponent<IQuizAnswerPanel>().HidePanel();
            resultPanel.DestroyEffects();
            resultPanel.HidePanel();
        }

        /// <summary>
        /// When coming from FrameIn the panels were never shown, so the round goes to Hide and is
        /// marked finished here, since FrameOut's leave handler will not run. From QuestionIn or
        /// WaitAnswer it goes to FrameOut. Any other state does the same after a warning is logged.
        /// </summary>
        void EnterBattleClearInterrupt()
        {
            State nextState;
            switch (prevState)
            {
                case State.FrameIn:
                    nextState = State.Hide;
                    IsQuizTurnFinished = true;
                    break;
                case State.QuestionIn:
                case State.WaitAnswer:
                    nextState = State.FrameOut;
                    break;
                default:
                    UnityEngine.Debug.LogWarningFormat("Illegal State:{0}", prevState.ToString());
                    nextState = State.FrameOut;
                    break;
            }
            stateMachine.CurrentState = nextState;
        }
    }
}
