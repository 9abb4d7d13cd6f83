/*
 * Runs the battle scene as a coroutine loop. Start loads the fixed tutorial table when needed and
 * starts PlayRounds, which sets up the battle once, then repeatedly downloads a batch of quiz
 * records and plays each record as one round through QuizSequence. After each round, if a battle
 * seat exists, BattleTurn resolves the player's attack and the enemies' counterattack, updating
 * the shared TeamHp, ComboCount and PlayerDamages. battleSeat, set by SetupBattle, gates
 * IsBattleOver, and EndBattle totals the scores once the loop ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Circle.Data;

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
			int playerNo = quizSequence.GetSelfPlayerNo();
			// A seat of -1 means no battle: rounds still play, but IsBattleOver stays false, so
			// the loop ends only when a download fails, and EndBattle is then not reached.
			int seat = SetupBattle(playerNo);
			while (!IsBattleOver())
			{
				List<QuizRecord> records = null;
				int? errorCode = null;
				// The two callbacks fill locals that the loop below polls once per frame;
				// whichever arrives first ends the wait.
				QuizDataManager.RequestDownload(QuizLocalCache.GetQuizWeightId(isMultiPlay), isMultiPlay,
					list => records = list, code => errorCode = code);
				while (records == null && errorCode == null)
				{
					yield return null;
				}
				// No records means the failure callback fired, and the coroutine stops without
				// calling EndBattle.
				if (records == null)
				{
					Debug.LogErrorFormat("quiz download failed : {0}", errorCode);
					yield break;
				}

				foreach (var record in records)
				{
					// Checked before each record, so a battle that ends mid-batch plays no further
					// rounds; an empty batch just leads to another request.
					if (IsBattleOver())
					{
						break;
					}
					// The star level sets the deck's genre here and the number of attacking units
					// in BattleTurn.
					int star = QuizDataManager.GetStarLevelFromQuizRank(record.rank);
					if (seat >= 0)
					{
						deck.SetGenre(star);
					}
					// roundNo also serves as the turn number passed to the enemies, so the first
					// round is turn 1.
					roundNo++;
					quizSequence.quizParamData.RoundNo = roundNo;
					quizSequence.quizParamData.LastQuizRecord = record;
					quizSequence.InitializeLastAnswerTime();
					quizSequence.ShowPanel();
					quizSequence.ResetCountdownTimer();
					quizSequence.StartQuiz();
					// The battle turn runs only after QuizSequence reports the quiz turn finished.
					while (!quizSequence.IsQuizTurnFinished)
					{
						yield return null;
					}
					if (seat >= 0)
					{
						yield return BattleTurn(seat, playerNo, star, roundNo);
					}
				}
			}
			EndBattle(seat);
		}

		public Deck deck;
		public DeckAttack[] deckAttacks = new DeckAttack[4];
		public Enemies enemies;
		public Combo combo;
		public MultiplayLogRecorder logRecorder;
		public GameObject[] criticalMarks = new GameObject[4];
		public BattleImageData BattleImageData;
		public BattleSettings battleSettings;
		public readonly Circle.Data.BattleData.BattleData BattleData = new Circle.Data.BattleData.BattleData();
		public readonly Dictionary<int, Vector2> EnemyPositions = new Dictionary<int, Vector2>();

		// 味方全体の体力、連続正解数、席ごとの与えたダメージ
		public int TeamHp { get; private set; }
		public int ComboCount { get; private set; }
		public readonly int[] PlayerDamages = new int[4];

		/// <summary>
		/// クエストのチームを自分の席に、戦闘のステップの敵を並べる。チームが6体そろわないか敵がいなければバトルなし(-1)
		/// </summary>
		int SetupBattle(int playerNo)
		{
			var gameData = GameManager.Instance.GameData;
			var mainGameData = quizSequence.mainGameData;
			// IndexOf gives -1 when playerNo is not in PlayerIndex.
			int seat = Array.IndexOf(mainGameData.PlayerIndex, playerNo);
			mainGameData.EncountStepDetail = gameData.questData.step.Find(step => step.enemyDetail.Count > 0);
			// teamId is 1-based into userDeckList, and each card id is mapped to the owned unit
			// with that id. An id with no owned unit leaves a null entry, which fails the check
			// below, and teamId 0 or less gives no team.
			var team = gameData.questData.teamId > 0 ? Array.ConvertAll(gameData.userDeckList[gameData.questData.teamId - 1].mstCardIds, id => gameData.userUnitList.Find(u => u.id == id)) : null;
			if (mainGameData.EncountStepDetail == null || team == null || Array.IndexOf(team, null) >= 0)
			{
				Debug.Log("[battle] none: no team of six or no enemies");
				return -1;
			}
			mainGameData.SetUnitList(seat, team);
			var ids = mainGameData.GetDeck(seat);
			deck.SetDeck(seat, ids);
			deck.Display();
			deckAttacks[seat].SetDeck(seat, playerNo, ids);
			enemies.SetEnemies(mainGameData.GetEnemyTable(), 1, mainGameData.GetRaidBossHp());
			enemies.Appear();
			enemies.RefleshTurnNumber(0, false, true);
			TeamHp = 0;
			// The team shares one HP pool: six units with 100 life each give 600.
			foreach (var unit in team)
			{
				TeamHp += unit.life;
			}
			Debug.LogFormat("[battle] team hp {0}", TeamHp);
			logRecorder.StartRecordQuestLog();
			logRecorder.AddLog_QuestNo(gameData.questData.mstChapterId, gameData.questData.questNo);
			logRecorder.StartCriticalTiming();
			// The seat is also stored in battleSeat, which turns on the checks in IsBattleOver.
			return battleSeat = seat;
		}

		bool IsBattleOver()
		{
			return battleSeat >= 0 && (TeamHp <= 0 || enemies.IsDeadAll());
		}

		int battleSeat = -1;

		/// <summary>
		/// ラウンドの後: 正解ならユニットが攻撃し、不正解なら落ちる。敵が残れば敵のターン
		/// </summary>
		IEnumerator BattleTurn(int seat, int playerNo, int star, int turn)
		{
			var mainGameData = quizSequence.mainGameData;
			var yesno = quizSequence.quizParamData.LastAnswerResults[playerNo];
			var critical = quizSequence.quizParamData.LastCriticalResults[playerNo];
			// Consecutive correct answers raise the combo and any miss resets it: yes, yes, no
			// gives 1, 2, 0.
			ComboCount = yesno == QuizYesNo.Yes ? ComboCount + 1 : 0;
			combo.SetNumber(ComboCount);
			BattleData.ClearPlayerAttack();
			if (yesno == QuizYesNo.Yes)
			{
				// Star level n attacks with n+1 units taken from battle unit indices 0..n, e.g.
				// star 2 uses three units.
				var units = new UserUnitList[star + 1];
				var hp = new int[enemies.GetEnemyNum()];
				var elements = new Circle.Data.UnitMaster.Element[hp.Length];
				for (int i = 0; i < units.Length; i++)
				{
					units[i] = mainGameData.GetUserUnit(seat, deck.GetBattleUnitIndex(i));
				}
				// Enemy hp and elements are snapshotted for SetPlayerAttack, whose returned damage
				// is added to this seat's running total.
				for (int i = 0; i < hp.Length; i++)
				{
					hp[i] = enemies.GetHp(i);
					elements[i] = enemies.GetEnemy(i).GetComponent<Enemy>().Element;
				}
				PlayerDamages[seat] += BattleData.SetPlayerAttack(playerNo, units, critical, hp, elements, battleSettings);
				deckAttacks[seat].SetCritical(critical);
				deck.SetQuiz(star);
			}
			else
			{
				yield return deck.SetFailure();
			}
			bool attacked = false;
			yield return deckAttacks[seat].StartBattle(yesno, critical, star, deck.GetTopMarkerIndex(), 1, () => attacked = true);
			// Waits for the attack callback, then for FlightTime, the duration PlayerAttackEffect
			// uses to reach its target.
			yield return new WaitUntil(() => attacked);
			yield return new WaitForSeconds(PlayerAttackEffect.FlightTime);
			if (yesno == QuizYesNo.Yes)
			{
				// The top marker rotates only after a correct answer, once the attack has played.
				deck.RotateTopMarkerIndex(star);
			}
			if (!enemies.IsDeadAll())
			{
				// 敵のターン
				var targets = enemies.AttackPlayer(turn);
				// Attacks run one at a time: each waits for its hit callback, which lowers TeamHp
				// clamped at 0, before the next enemy starts.
				for (int i = 0; i < targets.Length; i++)
				{
					if (targets[i] >= 0)
					{
						bool hit = false;
						enemies.Attack(i, power => { TeamHp = Mathf.Max(0, TeamHp - power); hit = true; });
						yield return new WaitUntil(() => hit);
						Debug.LogFormat("[battle] team hp {0}", TeamHp);
					}
				}
				enemies.RefleshTurnNumber(turn, true);
			}
			deck.gameObject.SetActive(true);
			deck.Display();
		}

		/// <summary>
		/// 敵が全滅すれば勝ち、味方の体力が尽きれば負け。席ごとのスコアをまとめる
		/// </summary>
		void EndBattle(int seat)
		{
			if (seat < 0)
			{
				return;
			}
			var mainGameData = quizSequence.mainGameData;
			// The loop only exits with a set-up battle when TeamHp hit 0 or every enemy died, so a
			// surviving enemy means a loss.
			Debug.Log(enemies.IsDeadAll() ? "[battle] cleared" : "[battle] lost");
			mainGameData.TeamScore.MakeupScore(quizSequence.quizParamData, PlayerDamages, mainGameData.CharacterType, mainGameData.PlayerIndex);
			var score = mainGameData.TeamScore.playerScores[seat];
			Debug.LogFormat("[battle] score seat {0}: correct {1}, time {2}, damage {3}", seat, score.correctAnswerCount, score.accumulateAnswerTime, score.damage);
			logRecorder.EndCriticalTiming();
		}

		public void SetCritical(int position, QuizCritical critical)
		{
			criticalMarks[position].SetActive(critical != QuizCritical.None);
		}

		public void ResetCritical(int position)
		{
			criticalMarks[position].SetActive(false);
		}

		public void SetEnemyPosition(int index, Vector2 position)
		{
			EnemyPositions[index] = position;
		}

		/// <summary>
		/// 操作プレイヤーの矢印。-1 で全て消す
		/// </summary>
		public void SetArrow(int entryIndex)
		{
			// An entryIndex matching no slot, such as -1, hides every arrow; empty slots are
			// skipped.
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
