/*
 * Declares the quiz enums and data records shared by the quiz and battle code. QuizParamData
 * keeps, for six player slots, the latest round's results and running totals. A round's answer
 * times must be in LastAnswerTimes before the totals are updated, and UpdateQuizAnswerCounts
 * advances the quiz count that the average divides by. QuizLocalCache and IQuizDataManager define
 * how quiz records are requested and handed back through callbacks.
 */
using System.Collections.Generic;

namespace Circle.MainGame
{
	/// <summary>
	/// クイズの形式。最初の4つはサーバーの quiz_style - 1
	/// </summary>
	public enum QuizStyle
	{
		option_4,
		numbers_6,
		yesno,
		input,
		numbers_8,
	}

	public enum QuizYesNo
	{
		Yes,
		No,
	}

	/// <summary>
	/// 正解時の回答速度の評価
	/// </summary>
	public enum QuizCritical
	{
		High,
		Normal,
		None,
	}

	/// <summary>
	/// 入力クイズの文字の種類
	/// </summary>
	public enum FillCharType
	{
		Katakana,
		Hiragana,
		Number,
		Alphabet,
	}

	/// <summary>
	/// ステップの種類(StepDetail.type)。レイドは仮に 5 (バトルの種類 4, 5, 11, 12 のうち)
	/// </summary>
	public enum CardTypeEnum
	{
		RAID = 5,
	}

	/// <summary>
	/// 一問分のクイズ
	/// </summary>
	public class QuizRecord
	{
		public int id;
		public int genre;
		public int subgenre;
		public int rank;
		public QuizStyle style;
		public string question;
		public string[] answers;
		public string[] answersSup;
		public int answerRate;
		public QuizYesNo yesno;
		public FillCharType charType;
	}

	public class QuizDifficultyRecord
	{
		public int id;
		public int[] rankToLevels;
		public int[] weights;
	}

	/// <summary>
	/// ラウンドごとの出題と、プレイヤー番号(0～5)ごとの回答結果と成績
	/// </summary>
	public class QuizParamData
	{
		public const int PlayerCount = 6;

		public int RoundNo;
		public QuizRecord LastQuizRecord;
		public QuizYesNo[] LastAnswerResults = new QuizYesNo[PlayerCount];
		public QuizCritical[] LastCriticalResults = new QuizCritical[PlayerCount];
		public int[] LastAnswerTimes = new int[PlayerCount];

		public int AllGenresQuizCounts;
		public int[] CorrectCounts = new int[PlayerCount];
		public int[] AccumulateCorrectAnswerTimes = new int[PlayerCount];
		public int[] AccumulateAnswerTimes = new int[PlayerCount];
		public int[] AverageAnswerTimes = new int[PlayerCount];

		public void InitializeQuizResultScores()
		{
			AllGenresQuizCounts = 0;
			for (int i = 0; i < PlayerCount; i++)
			{
				// Only the running totals are zeroed; the Last arrays keep their values.
				CorrectCounts[i] = AccumulateCorrectAnswerTimes[i] = AccumulateAnswerTimes[i] = AverageAnswerTimes[i] = 0;
			}
		}

		public void InitializeLastAnswerTimes(int time)
		{
			for (int i = 0; i < PlayerCount; i++)
			{
				LastAnswerTimes[i] = time;
			}
		}

		public void UpdateLastAnswerTime(int playerNo, int answerTimeMs)
		{
			LastAnswerTimes[playerNo] = answerTimeMs;
		}

		// 出題数と正解数
		public void UpdateQuizAnswerCounts()
		{
			AllGenresQuizCounts++;
			// Every one of the six slots is checked, whether or not a player occupies it.
			for (int i = 0; i < PlayerCount; i++)
			{
				if (LastAnswerResults[i] == QuizYesNo.Yes)
				{
					CorrectCounts[i]++;
				}
			}
		}

		// 平均回答時間(時間切れは制限時間で数える)
		public void UpdateAverageAnswerTime()
		{
			for (int i = 0; i < PlayerCount; i++)
			{
				// Each time is capped at TimeOutAnswerTime before it is added.
				AccumulateAnswerTimes[i] += System.Math.Min(LastAnswerTimes[i], QuizSequence.TimeOutAnswerTime);
				// Max(1, ...) avoids dividing by zero before any quiz is counted; 9000 ms over 3
				// quizzes averages 3000.
				AverageAnswerTimes[i] = AccumulateAnswerTimes[i] / System.Math.Max(1, AllGenresQuizCounts);
			}
		}

		public void UpdateAccumulateCorrectAnswerTimes()
		{
			for (int i = 0; i < PlayerCount; i++)
			{
				if (LastAnswerResults[i] == QuizYesNo.Yes)
				{
					// Only correct answers add their time to this total.
					AccumulateCorrectAnswerTimes[i] += LastAnswerTimes[i];
				}
			}
		}
	}

	public static class QuizLocalCache
	{
		public delegate void DownloadCompleted(List<QuizRecord> quizRecords);
		public delegate void DownloadFailed(int errorCode);

		/// <summary>
		/// 今のクエストの出題の重みID(単独/救援)
		/// </summary>
		public static int GetQuizWeightId(bool isMultiPlay)
		{
			var quest = GameManager.Instance.GameData.questData.quest;
			// Multiplayer and single play read separate weight ids from the current quest.
			return isMultiPlay ? quest.multiMstQuizWeightId : quest.singleMstQuizWeightId;
		}
	}

	public interface IQuizDataManager
	{
		void RequestDownload(int difficultId, bool isMultiPlay, QuizLocalCache.DownloadCompleted onCompleted, QuizLocalCache.DownloadFailed onFailed);
		int GetStarLevelFromQuizRank(int quizRank);
	}

	/// <summary>
	/// クイズシーケンス(QuizSequence)の型
	/// </summary>
	public interface IQuizSequence
	{
	}

	public class SelectGenreSequence
	{
		/// <summary>
		/// 値は参加人数
		/// </summary>
		public enum PlayerEntryMode
		{
			/// <summary>
			/// EntryPlayers casts these values to the number of slots taking part.
			/// </summary>
			Single1P = 1,
			Solo4P = 4,
		}
	}
}
