/*
 * Loads a tutorial quiz table from a CSV in Resources and hands out four fixed records per
 * request, following a stored step counter instead of downloading. LoadTutorialQuizTable parses
 * the CSV into quizRecords through CreateQuizRecords. RequestDownload picks four records by
 * quizStep and passes them to the completion callback. If no table has loaded, a built-in set of
 * four sample records is used. The difficulty record and the rank-to-star mapping are fixed
 * values, whatever arguments are passed.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Circle.MainGame;

namespace Circle
{
	/// <summary>
	/// チュートリアルバトルクイズデータマネージャ
	/// </summary>
	public class TutorialQuizDataManager : MonoBehaviour, IQuizDataManager
	{
		/// <summary>
		/// クイズ出題順。
		/// </summary>
		public enum QuizStep
		{
			/// <summary>
			/// RequestDownload only advances the step from Step3 onward, and Step5 wraps back to
			/// Step3. Step1 and Step2 stay until a caller changes TutorialQuizStep, and the wrap
			/// never reaches Max.
			/// </summary>
			Step1,
			Step2,
			Step3,
			Step4,
			Step5,
			Max,
		}

		/// <summary>
		/// チュートリアルバトルのクイズテーブルCSV
		/// </summary>
		private const string FirstBattleQuizTableCSV = "FirstBattleQuizTable";

		/// <summary>
		/// クイズCSVのカラム定義。
		/// クイズテーブルの定義順と合うように増やしていってください。
		/// </summary>
		private enum CsvIndex
		{
			/// <summary>
			/// Each value is a column position, so Max is 11, the minimum column count. QuizTag and
			/// EnableFlag count toward that minimum but are never read.
			/// </summary>
			Id,
			Genre,
			SubGenre,
			QuizTag,
			Rank,
			Question,
			Answer1,
			Answer2,
			Answer3,
			Answer4,
			EnableFlag,
			Max,
		}

		/// <summary>
		/// 一行分のCSVの項目数。これより少ない行は認めない
		/// </summary>
		private const int CsvLineParamCount = (int)CsvIndex.Max;

		/// <summary>
		/// バトル一覧
		/// </summary>
		public enum TutorialBattle
		{
			None = -1,
			Battle01 = 0,
			Battle02,
			Battle03,
			Battle04,
		}

		/// <summary>
		/// クイズテーブルCSVから作成されたクイズ配列
		/// </summary>
		private QuizRecord[] quizRecords = null;

		/// <summary>
		/// 前にロードしたクイズCSVファイル名。
		/// </summary>
		private string lastLoadedCSV = null;

		/// <summary>
		/// クイズ出題順指標
		/// </summary>
		private QuizStep quizStep = QuizStep.Step1;

		/// <summary>
		/// クイズ出題順指標
		/// </summary>
		public QuizStep TutorialQuizStep
		{
			// This setter is the only way to leave Step1 or Step2, since RequestDownload does not
			// advance those steps.
			get { return quizStep; }
			set { quizStep = value; }
		}

		/// <summary>
		/// 初期化済?
		/// </summary>
		private bool isInitialized = false;

		/// <summary>
		/// クイズテーブルCSVのデータの読込失敗した時のサンプルクイズ配列
		/// </summary>
		private readonly QuizRecord[] sampleQuizRecords = new QuizRecord[]
		{
			new QuizRecord()
			{
				// There are exactly four samples, so every step reads indices 0–3 while they are
				// in use.
				id = 1,
				genre = 1,
				subgenre = 1,
				rank = 1,
				style = QuizStyle.option_4,
				question = "4択テスト。",
				answers = new string[]{ "せいかい", "まちがい", "まちがい", "まちがい", }
			},
			new QuizRecord()
			{
				id = 1,
				genre = 3,
				subgenre = 1,
				rank = 2,
				style = QuizStyle.option_4,
				question = "4択テスト。",
				answers = new string[]{ "せいかい", "まちがい", "まちがい", "まちがい", }
			},
			new QuizRecord()
			{
				id = 1,
				genre = 4,
				subgenre = 1,
				rank = 3,
				style = QuizStyle.option_4,
				question = "4択テスト。",
				answers = new string[]{ "せいかい", "まちがい", "まちがい", "まちがい", }
			},
			new QuizRecord()
			{
				id = 1,
				genre = 5,
				subgenre = 1,
				rank = 3,
				style = QuizStyle.option_4,
				question = "4択テスト。",
				answers = new string[]{ "せいかい", "まちがい", "まちがい", "まちがい", }
			},
		};

		/// <summary>
		/// クイズ難易度テーブルCSVのデータの読込失敗した時の難易度
		/// </summary>
		private readonly QuizDifficultyRecord difficultyRecord = new QuizDifficultyRecord()
			{
				id = 1,
				rankToLevels = new int[]{ 1, 2, 3, 3, 5, },
				weights = new int[]{ 0, 0, 100, 0, 0 }
			};

		/// <summary>
		/// チュートリアル専用クイズの難易度IDを返します
		/// </summary>
		public static int GetStageDifficultId()
		{
			// Being either host or guest counts as multiplayer for the weight lookup.
			bool isMultiPlay = GameManager.Instance.IsMultiplayHost() || GameManager.Instance.IsMultiplayGuest();
			return QuizLocalCache.GetQuizWeightId(isMultiPlay);
		}

		/// <summary>
		/// クイズデータを出題します
		/// </summary>
		public void RequestDownload(int difficultId, bool isMultiPlay, QuizLocalCache.DownloadCompleted onCompleted, QuizLocalCache.DownloadFailed onFailed)
		{
			// isInitialized is only set in Start, so calling it here sets the flag when a request
			// comes before Unity runs Start.
			if (!isInitialized)
			{
				Start();
			}

			// This covers a table that was never loaded and one whose parse returned null.
			if (quizRecords == null)
			{
				quizRecords = sampleQuizRecords;
			}

			// サーバーにDLリクエスト行かない & ランクとレベル固定だから、簡潔に作りました。
			List<QuizRecord> tmpQuizList = new List<QuizRecord>();

			switch (quizStep)
			{
				case QuizStep.Step1:
					// Step1 returns records 0–3 and leaves quizStep unchanged.
					tmpQuizList.Add(quizRecords[0]);
					tmpQuizList.Add(quizRecords[1]);
					tmpQuizList.Add(quizRecords[2]);
					tmpQuizList.Add(quizRecords[3]);
					break;

				case QuizStep.Step2:
					// A reference comparison detects the fallback array. It has only four entries,
					// so indices 4–7 would be out of range.
					if (quizRecords == sampleQuizRecords)
					{
						goto case QuizStep.Step1;
					}
					tmpQuizList.Add(quizRecords[4]);
					tmpQuizList.Add(quizRecords[5]);
					tmpQuizList.Add(quizRecords[6]);
					tmpQuizList.Add(quizRecords[7]);
					break;
				default:
					{
						// With a loaded table each step reads four consecutive records starting at
						// 4 × step, so Step3 uses 8–11 and Step5 uses 16–19; the table must hold at
						// least 4 × (step + 1) records for the current step. The samples always use 0–3.
						int quizStart = quizRecords == sampleQuizRecords ? 0 : 4 * (int)quizStep;
						tmpQuizList.Add(quizRecords[quizStart]);
						tmpQuizList.Add(quizRecords[quizStart + 1]);
						tmpQuizList.Add(quizRecords[quizStart + 2]);
						tmpQuizList.Add(quizRecords[quizStart + 3]);

						// For example, from Step3 repeated calls read 8–11, 12–15 and 16–19, then
						// wrap to Step3 and read 8–11 again.
						quizStep += 1;
						if (quizStep > QuizStep.Step5)
						{
							// 1周
							quizStep = QuizStep.Step3;
						}
					}
					break;
			}

			// The callback runs synchronously before the method returns, and onFailed is never
			// called.
			if (onCompleted != null)
			{
				onCompleted(tmpQuizList);
			}
		}

		/// <summary>
		/// チュートリアル用Rankはデータで決め打ちのため指定通りに返します
		/// </summary>
		public int GetStarLevelFromQuizRank(int quizRank)
		{
			// Rank is passed through unchanged, so rank 3 gives star level 3.
			return quizRank;
		}

		/// <summary>
		/// クイズ難易度テーブルデータを取得する
		/// </summary>
		public QuizDifficultyRecord GetDifficultyRecord(int difficultId)
		{
			// The same record is returned for every difficultId. Its weights put all 100 on the
			// third slot.
			return difficultyRecord;
		}

		/// <summary>
		/// クイズテーブルデータを読込する
		/// </summary>
		public void LoadTutorialQuizTable(TutorialBattle battleStage)
		{
			string targetCSV = FirstBattleQuizTableCSV;
			// A cache hit needs an earlier successful parse, because lastLoadedCSV is only set
			// when quizRecords came back non-null.
			if (lastLoadedCSV == targetCSV && quizRecords != null)
			{
				return;
			}

			// If the asset is missing, quizRecords keeps its previous value.
			TextAsset csvElement = Resources.Load<TextAsset>(FirstBattleQuizTableCSV);
			if (csvElement == null)
			{
				Debug.LogError("failed load quiztable");
				return;
			}

			// A failed parse sets quizRecords to null, which makes RequestDownload fall back to
			// the samples.
			quizRecords = CreateQuizRecords(csvElement);
			if (quizRecords != null)
			{
				lastLoadedCSV = targetCSV;
			}
			// The records hold strings produced by Split, so unloading the asset leaves them
			// usable.
			Resources.UnloadAsset(csvElement);
		}

		/// <summary>
		/// CSVからクイズデータを作る。
		/// </summary>
		private QuizRecord[] CreateQuizRecords(TextAsset csv)
		{
			if (csv == null)
			{
				Debug.LogError("not found table");
				return null;
			}

			List<QuizRecord> quizList = new List<QuizRecord>();

			char[] charArray = { '\r', '\n' };
			// Splitting on \r and \n separately turns each CRLF into an extra empty entry, which
			// the empty check below skips.
			string[] csvLines = csv.text.Split(charArray); // csvからの一行を文字列で格納
			for (int lineIndex = 0; lineIndex < csvLines.Length; lineIndex++)
			{
				string line = csvLines[lineIndex];
				if (string.IsNullOrEmpty(line))
				{
					continue;
				}

				string[] splitData = line.Split(','); // csvからの一行をカンマで分割する
				// A short line rejects the whole table, while bad numbers or empty texts skip only
				// that row.
				if (splitData.Length < CsvLineParamCount)
				{
					Debug.LogErrorFormat("ERROR:データの {0} 行目はパラメータが足りません。", lineIndex);
					return null;
				}

				int parseId, parseGenre, parseSubGenre, parseRank;
				// A non-integer in any of these four columns drops the row.
				if (!int.TryParse(splitData[(int)CsvIndex.Id], out parseId)
					|| !int.TryParse(splitData[(int)CsvIndex.Genre], out parseGenre)
					|| !int.TryParse(splitData[(int)CsvIndex.SubGenre], out parseSubGenre)
					|| !int.TryParse(splitData[(int)CsvIndex.Rank], out parseRank))
				{
					Debug.LogErrorFormat("ERROR:csvデータの {0} 行目の読み込みに失敗しました。", lineIndex);
					continue;
				}

				string strQuiz = splitData[(int)CsvIndex.Question];
				string strAnswer1 = splitData[(int)CsvIndex.Answer1];
				string strAnswer2 = splitData[(int)CsvIndex.Answer2];
				string strAnswer3 = splitData[(int)CsvIndex.Answer3];
				string strAnswer4 = splitData[(int)CsvIndex.Answer4];
				// 問題文と解答がどれか空の行は読み飛ばす
				if (string.IsNullOrEmpty(strQuiz) ||
					string.IsNullOrEmpty(strAnswer1) ||
					string.IsNullOrEmpty(strAnswer2) ||
					string.IsNullOrEmpty(strAnswer3) ||
					string.IsNullOrEmpty(strAnswer4))
				{
					Debug.LogErrorFormat("ERROR:csvデータの {0} 行目の読み込みに失敗しました。", lineIndex);
					continue;
				}

				// クイズデータを追加
				QuizRecord record = new QuizRecord()
				{
					id = parseId,
					genre = parseGenre,
					subgenre = parseSubGenre,
					rank = parseRank,
					style = QuizStyle.option_4,
					question = strQuiz,
					answers = new string[]{
						strAnswer1,
						strAnswer2,
						strAnswer3,
						strAnswer4
					}
				};
				quizList.Add(record);
			}

			// If every row was skipped, the result is null, the same as a hard failure.
			if (quizList.Count <= 0)
			{
				Debug.LogError("ERROR:csvデータが読み取れませんでした");
				return null;
			}

			QuizRecord[] retCSV = new QuizRecord[quizList.Count];
			quizList.CopyTo(retCSV);

			return retCSV;
		}

		private void Start()
		{
			// This only marks the component as initialized, and RequestDownload relies on the
			// flag.
			isInitialized = true;
		}
	}
}
