/*
 * Judges quiz answers for up to six player slots. QuizAnswerRule keeps per-player state (answered,
 * correct, final button) and records an answer only once Judge returns a value. Subclasses change
 * the labels in SetupAnswers and the judging in Judge, and ResetInput clears their own per-player
 * progress. A quiz needs SetupAnswers for the labels, ResetPlayerSelected to clear state and size
 * PressedCounts, then StartQuestionIn to open input, since the reset closes it. HandleTimeOut
 * fills in missing players, and CheckAnswerAndUpdateResult writes results into quizParamData.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Circle.MainGame;

namespace Circle
{
	public interface IQuizAnswerRule
	{
		void OnAnswerSelected(int answerNo);
		void SetPlayerSelectResult(int playerNo, int buttonPos, int answerTime);
		void ResetPlayerSelected();
		void HandleTimeOut();
		void UpdateAnswerButtonPlayerSelectedStatus();
		void UpdateAnswerButtonPressedCounts();
		bool IsPlayerAnsweredAll();
		void CheckAnswerAndUpdateResult();
		void DoSkillAnswer(GameObject effectSkillAnswerPrefab);
		void StartQuestionIn();
		void SetupAnswers(QuizRecord record);
		bool HandleWaitJudgment();
		bool IsQuizAnswerCorrect();
	}

	/// <summary>
	/// 四択の判定(先頭の答えが正解)。プレイヤー番号(0～5)ごとにボタンの押下を受け、
	/// 答えが決まった時点で正誤と回答時間(ms)を記録する
	/// </summary>
	public class QuizAnswerRule : MonoBehaviour, IQuizAnswerRule
	{
		protected QuizRecord record;
		int[] order;
		readonly bool[] answered = new bool[QuizParamData.PlayerCount];
		readonly bool[] correct = new bool[QuizParamData.PlayerCount];
		readonly int[] pressedPositions = new int[QuizParamData.PlayerCount];
		bool isAccepting;

		/// <summary>ボタン位置ごとの文言</summary>
		public string[] ButtonLabels { get; protected set; }
		/// <summary>ボタン位置ごとの押された回数(このクイズ中)</summary>
		public int[] PressedCounts { get; private set; }

		/// <summary>
		/// Looked up among the parents on every access.
		/// </summary>
		protected QuizSequence Sequence { get { return GetComponentInParent<QuizSequence>(); } }

		public virtual void SetupAnswers(QuizRecord record)
		{
			this.record = record;
			// Buttons show the answers in shuffled order, with answers[0] as the correct one:
			// order {2,0,3,1} puts it on button 1.
			order = new int[] { 0, 1, 2, 3 };
			QuizSequence.Shuffle(order);
			ButtonLabels = order.Select(i => record.answers[i]).ToArray();
		}

		/// <summary>
		/// 押されたボタンの判定。まだ答えが決まらなければ null
		/// </summary>
		protected virtual bool? Judge(int playerNo, int buttonPos)
		{
			return order[buttonPos] == 0;
		}

		protected virtual void ResetInput() { }

		public void StartQuestionIn()
		{
			isAccepting = true;
		}

		public void OnAnswerSelected(int answerNo)
		{
			// Local elapsed seconds become milliseconds: 2.345 s is recorded as 2345.
			SetPlayerSelectResult(Sequence.GetSelfPlayerNo(), answerNo, (int)(Sequence.LocalAnswerTime * 1000f));
		}

		public void SetPlayerSelectResult(int playerNo, int buttonPos, int answerTime)
		{
			// Input is ignored while closed, after the player's answer is final, or for a button
			// outside the labels.
			if (!isAccepting || answered[playerNo] || buttonPos < 0 || buttonPos >= ButtonLabels.Length)
			{
				return;
			}
			bool? result = Judge(playerNo, buttonPos);
			// Null means the press was taken but the answer is not final yet, so the player stays
			// unanswered.
			if (result == null)
			{
				return;
			}
			answered[playerNo] = true;
			correct[playerNo] = result.Value;
			pressedPositions[playerNo] = buttonPos;
			// The time is recorded only when the answer becomes final.
			Sequence.UpdateQuizAnswerTime(playerNo, answerTime);
		}

		public void ResetPlayerSelected()
		{
			for (int i = 0; i < QuizParamData.PlayerCount; i++)
			{
				answered[i] = correct[i] = false;
				pressedPositions[i] = -1;
			}
			// Counts are sized to the panel's buttons, not to ButtonLabels.
			PressedCounts = new int[GetComponent<QuizAnswerPanel>().answerButtons.Length];
			isAccepting = false;
			ResetInput();
		}

		/// <summary>
		/// 答えていないプレイヤーは不正解、回答時間は制限時間
		/// </summary>
		public void HandleTimeOut()
		{
			foreach (int playerNo in EntryPlayers())
			{
				if (!answered[playerNo])
				{
					// Timed-out players stay incorrect and keep pressedPositions at -1, so they
					// add nothing to PressedCounts.
					answered[playerNo] = true;
					Sequence.UpdateQuizAnswerTime(playerNo, QuizSequence.TimeOutAnswerTime);
				}
			}
			isAccepting = false;
		}

		/// <summary>
		/// 自分が答えたらボタンを押せなくする
		/// </summary>
		public void UpdateAnswerButtonPlayerSelectedStatus()
		{
			if (answered[Sequence.GetSelfPlayerNo()])
			{
				GetComponent<QuizAnswerPanel>().SetButtonsInteractable(false);
			}
		}

		public void UpdateAnswerButtonPressedCounts()
		{
			foreach (int playerNo in EntryPlayers())
			{
				// Only each player's final button is counted.
				if (pressedPositions[playerNo] >= 0)
				{
					PressedCounts[pressedPositions[playerNo]]++;
				}
			}
		}

		public bool IsPlayerAnsweredAll()
		{
			return EntryPlayers().All(playerNo => answered[playerNo]);
		}

		/// <summary>
		/// 正解なら回答時間でクリティカルを決める
		/// </summary>
		public void CheckAnswerAndUpdateResult()
		{
			var param = Sequence.quizParamData;
			foreach (int playerNo in EntryPlayers())
			{
				// The level reads the stored time: a correct answer under HighCriticalThreshold is
				// High, under CriticalThreshold Normal, otherwise None; a wrong answer is always
				// None.
				int time = param.LastAnswerTimes[playerNo];
				param.LastAnswerResults[playerNo] = correct[playerNo] ? QuizYesNo.Yes : QuizYesNo.No;
				param.LastCriticalResults[playerNo] = !correct[playerNo] ? QuizCritical.None
					: time < QuizSequence.HighCriticalThreshold ? QuizCritical.High
					: time < QuizSequence.CriticalThreshold ? QuizCritical.Normal
					: QuizCritical.None;
			}
		}

		/// <summary>
		/// スキルで自分の答えを正解にする
		/// </summary>
		public void DoSkillAnswer(GameObject effectSkillAnswerPrefab)
		{
			int self = Sequence.GetSelfPlayerNo();
			// Does nothing once the player's answer is final.
			if (answered[self])
			{
				return;
			}
			if (effectSkillAnswerPrefab != null)
			{
				Instantiate(effectSkillAnswerPrefab, transform);
			}
			// No button position is stored, so a skill answer is not counted in PressedCounts.
			answered[self] = correct[self] = true;
			Sequence.UpdateQuizAnswerTime(self, (int)(Sequence.LocalAnswerTime * 1000f));
		}

		public bool HandleWaitJudgment()
		{
			return true;
		}

		public bool IsQuizAnswerCorrect()
		{
			return correct[Sequence.GetSelfPlayerNo()];
		}

		IEnumerable<int> EntryPlayers()
		{
			var sequence = Sequence;
			// Single play uses slot 0 only; otherwise the first N entries of PlayerIndex are used,
			// N being the mode's value, e.g. 4 for Solo4P.
			if (sequence.PlayerEntryNum == SelectGenreSequence.PlayerEntryMode.Single1P)
			{
				return new[] { 0 };
			}
			return sequence.mainGameData.PlayerIndex.Take((int)sequence.PlayerEntryNum);
		}
	}

	/// <summary>
	/// ○×の判定(0:○ 1:×)
	/// </summary>
	public class QuizAnswer2Rule : QuizAnswerRule
	{
		/// <summary>
		/// Yes maps to button 0 and No to button 1, and these two buttons are never shuffled.
		/// </summary>
		public int CorrectPosition { get { return record.yesno == QuizYesNo.Yes ? 0 : 1; } }

		public override void SetupAnswers(QuizRecord record)
		{
			this.record = record;
			ButtonLabels = new[] { "○", "×" };
		}

		protected override bool? Judge(int playerNo, int buttonPos)
		{
			return buttonPos == CorrectPosition;
		}
	}

	/// <summary>
	/// 順番当て: 正解の答えを並び順どおりに押す。違うボタンを押した時点で不正解
	/// </summary>
	public class QuizAnswer6Rule : QuizAnswerRule
	{
		/// <summary>正解の答えの順番 -> ボタン位置</summary>
		public int[] CorrectButtonMap { get; private set; }
		readonly int[] progress = new int[QuizParamData.PlayerCount];

		public override void SetupAnswers(QuizRecord record)
		{
			this.record = record;
			// Answers come first, then the extra labels, cut to Numbers6AnswersTotalCount.
			var labels = record.answers.Concat(record.answersSup).Take(RemoteQuizDataManager.Numbers6AnswersTotalCount).ToArray();
			int[] positions = Enumerable.Range(0, labels.Length).ToArray();
			QuizSequence.Shuffle(positions);
			ButtonLabels = new string[labels.Length];
			for (int i = 0; i < labels.Length; i++)
			{
				// Label i goes to button positions[i], so the first answers.Length entries of
				// positions list the correct buttons in answer order: positions {4,1,5,0,2,3} with
				// three answers gives 4, 1, 5.
				ButtonLabels[positions[i]] = labels[i];
			}
			CorrectButtonMap = positions.Take(record.answers.Length).ToArray();
		}

		protected override void ResetInput()
		{
			// Called from ResetPlayerSelected, so each player restarts at the first answer.
			System.Array.Clear(progress, 0, progress.Length);
		}

		protected override bool? Judge(int playerNo, int buttonPos)
		{
			// A wrong button ends the answer as incorrect at once. A right one advances the
			// player's progress, and the answer becomes correct after the last one, staying null
			// until then.
			if (CorrectButtonMap[progress[playerNo]] != buttonPos)
			{
				return false;
			}
			progress[playerNo]++;
			return progress[playerNo] == CorrectButtonMap.Length ? true : (bool?)null;
		}
	}

	/// <summary>
	/// 入力クイズ: 文字盤のキーで模範解答(answers[0] か [1])のどれかになるか、一番長い模範解答の長さまで入力し、模範解答と比べる。
	/// キーは模範解答の文字と、同じ文字の種類のはずれ文字
	/// </summary>
	public class QuizAnswerInputRule : QuizAnswerRule
	{
		readonly Dictionary<FillCharType, string> charSets = new Dictionary<FillCharType, string>
		{
			{ FillCharType.Katakana, "アイウエオカキクケコサシスセソタチツテトナニヌネノハヒフヘホマミムメモヤユヨラリルレロワン" },
			{ FillCharType.Hiragana, "あいうえおかきくけこさしすせそたちつてとなにぬねのはひふへほまみむめもやゆよらりるれろわん" },
			{ FillCharType.Number, "0123456789" },
			{ FillCharType.Alphabet, "ABCDEFGHIJKLMNOPQRSTUVWXYZ" },
		};
		readonly string[] inputs = new string[QuizParamData.PlayerCount];

		public string ModelAnswerText { get { return record.answers[0]; } }

		public override void SetupAnswers(QuizRecord record)
		{
			this.record = record;
			int keyCount = GetComponent<QuizAnswerPanel>().answerButtons.Length;
			// Keys start with every distinct character of all answers, then decoys from the same
			// set that appear in no answer, up to the panel's key count. Take cuts the list if the
			// answers need more keys, and the keys are shuffled last: answer 123 with 10 keys
			// gives 1, 2, 3 and seven decoys.
			var keys = record.answers.SelectMany(a => a).Distinct().ToList();
			var decoys = charSets[record.charType].Where(c => !keys.Contains(c)).ToArray();
			QuizSequence.Shuffle(decoys);
			keys.AddRange(decoys.Take(keyCount - keys.Count));
			var keyArray = keys.Take(keyCount).ToArray();
			QuizSequence.Shuffle(keyArray);
			ButtonLabels = keyArray.Select(c => c.ToString()).ToArray();
		}

		protected override void ResetInput()
		{
			for (int i = 0; i < inputs.Length; i++)
			{
				inputs[i] = string.Empty;
			}
		}

		protected override bool? Judge(int playerNo, int buttonPos)
		{
			// Each press appends the key's character, and only the local player's panel shows the
			// text.
			inputs[playerNo] += ButtonLabels[buttonPos];
			if (playerNo == Sequence.GetSelfPlayerNo())
			{
				GetComponent<QuizAnswerInputPanel>().charBoardControl.SetInputText(inputs[playerNo]);
			}
			// The answer stays open while the input matches no answer and is shorter than the
			// longest one: with answers {12, 123}, input 1 gives null, 12 true, 13 null and 134
			// false.
			if (!record.answers.Contains(inputs[playerNo]) && inputs[playerNo].Length < record.answers.Max(a => a.Length))
			{
				return null;
			}
			return record.answers.Contains(inputs[playerNo]);
		}
	}
}
