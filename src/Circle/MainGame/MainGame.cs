using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Circle.MainGame
{
	/// <summary>
	/// バトルシーンの進行。クイズをダウンロードし、一問ずつラウンドとして QuizSequence に出題させる
	/// </summary>
	public class MainGame : SingletonMonoBehaviour<MainGame>
	{
		public QuizSequence quizSequence;
		public RemoteQuizDataManager remoteQuizDataManager;
		public TutorialQuizDataManager tutorialQuizDataManager;
		public GameObject[] playerArrows = new GameObject[4];
		public GameObject skillDialog;
		public GameObject coreGameMenu;
		public GameObject coreGameMenuButton;

		[SerializeField]
		TutorialProcessManager tutorialProcessManager;
		[SerializeField]
		BattleStartAction battleStartAction;

		public TutorialProcessManager TutorialProcessManager { get { return tutorialProcessManager; } }
		public BattleStartAction BattleStartAction { get { return battleStartAction; } }

		/// <summary>
		/// チュートリアルバトルは固定の問題表、それ以外はサーバーから
		/// </summary>
		IQuizDataManager QuizDataManager
		{
			get
			{
				if (battleStartAction.IsBattleTutorial01())
				{
					return tutorialQuizDataManager;
				}
				return remoteQuizDataManager;
			}
		}

		void Start()
		{
			if (battleStartAction.IsBattleTutorial01())
			{
				tutorialQuizDataManager.LoadTutorialQuizTable(TutorialQuizDataManager.TutorialBattle.Battle01);
			}
			StartCoroutine(PlayRounds());
		}

		/// <summary>
		/// 問題が尽きたら次をダウンロードしてラウンドを続ける。ダウンロード失敗で終わる
		/// </summary>
		IEnumerator PlayRounds()
		{
			// QuizSequence の Start(非表示にする)を先に済ませる
			yield return null;
			bool isMultiPlay = !GameManager.Instance.IsSingleplayMode();
			quizSequence.InitializeQuizResultScores();
			int roundNo = 0;
			while (true)
			{
				List<QuizRecord> records = null;
				int? errorCode = null;
				QuizDataManager.RequestDownload(QuizLocalCache.GetQuizWeightId(isMultiPlay), isMultiPlay,
					list => records = list, code => errorCode = code);
				while (records == null && errorCode == null)
				{
					yield return null;
				}
				if (records == null)
				{
					Debug.LogErrorFormat("quiz download failed : {0}", errorCode);
					yield break;
				}

				foreach (var record in records)
				{
					roundNo++;
					quizSequence.quizParamData.RoundNo = roundNo;
					quizSequence.quizParamData.LastQuizRecord = record;
					quizSequence.InitializeLastAnswerTime();
					quizSequence.ShowPanel();
					quizSequence.ResetCountdownTimer();
					quizSequence.StartQuiz();
					while (!quizSequence.IsQuizTurnFinished)
					{
						yield return null;
					}
				}
			}
		}

		/// <summary>
		/// 操作プレイヤーの矢印。-1 で全て消す
		/// </summary>
		public void SetArrow(int entryIndex)
		{
			for (int i = 0; i < playerArrows.Length; i++)
			{
				if (playerArrows[i] != null)
				{
					playerArrows[i].SetActive(i == entryIndex);
				}
			}
		}

		public void CloseSkillDialog()
		{
			skillDialog.SetActive(false);
		}

		/// <summary>
		/// 結果表示中はスキルを使わせない
		/// </summary>
		public void DisableSkillDialog()
		{
			CloseSkillDialog();
		}

		public void CloseCoreGameMenu()
		{
			coreGameMenu.SetActive(false);
		}

		public void HideCoreGameMenuButton()
		{
			coreGameMenuButton.SetActive(false);
		}
	}
}
