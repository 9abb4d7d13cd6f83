/*
 * Builds the quiz result of each of the four seats from shared quiz data and the damage dealt per
 * seat, and logs it for debugging. QuizTeamScore.MakeupScore creates any missing per-seat entries
 * and remembers the seat-to-player map that Dump later uses to look up user ids.
 */
using UnityEngine;

namespace Circle.MainGame
{
	public class QuizPlayerScore
	{
		public int correctAnswerCount;
		public int accumulateAnswerTime;	//合計回答時間
		public int damage;					//総ダメージ

		public QuizPlayerScore()
		{
		}

		//スコア結果作る
		public void MakeupScore(int correctAnswerCount,int accumulateAnswerTime,int damage)
		{
			this.correctAnswerCount = correctAnswerCount;
			this.accumulateAnswerTime = accumulateAnswerTime;
			this.damage = damage;
		}


		//デバッグ表示
		public void Dump(int playerNo)
		{
			var trnUserId = GameManager.Instance.GameData.questPlayers[playerNo].trnUserId;
			Debug.LogFormat("ID:{0}, P:{1}, Correct:{2}, AnswerTime:{3}, Damage:{4}", trnUserId, playerNo, correctAnswerCount, accumulateAnswerTime, damage);
		}
	}

	public class QuizTeamScore
	{
		public int quizCount;                           //問題数
		public QuizPlayerScore[] playerScores = new QuizPlayerScore[4];
		int[] playerNos;

		public QuizTeamScore()
		{
		}

		//スコア結果作る
		public void MakeupScore(QuizParamData quizParamData, int[] playerDamages,int[] characterType, int[] playerIndex)
		{
			playerNos = playerIndex;	//席のプレイヤー番号(クイズの結果はプレイヤー番号で引く)
			quizCount = quizParamData.AllGenresQuizCounts;  //問題数は全プレイヤー共通

			for (int i = 0; i < playerScores.Length; ++i)
			{
				if (playerScores[i] == null)
				{
					playerScores[i] = new QuizPlayerScore();
				}

				// A seat of character type 1 gets zero correct answers and zero answer time but
				// keeps its damage. Every other seat reads its quiz results by player number: with
				// playerIndex {3,0,1,2}, seat 0 takes CorrectCounts[3]. The damage, type and index
				// arrays need at least four entries.
				if (characterType[i] != 1)
				{
					playerScores[i].MakeupScore(quizParamData.CorrectCounts[playerIndex[i]], quizParamData.AccumulateCorrectAnswerTimes[playerIndex[i]], playerDamages[i]);
				}
				else
				{
					playerScores[i].MakeupScore(0, 0, playerDamages[i]);
				}
			}
		}

		//デバッグ表示
		public void Dump()
		{
			Debug.Log("+++++++++");
			Debug.LogFormat("QuizCount:{0}", quizCount);
			// Relies on MakeupScore having run first, because until then playerNos and the score
			// entries are unset.
			for (int i = 0; i < playerScores.Length; ++i)
			{
				playerScores[i].Dump(playerNos[i]);
			}
			Debug.Log("+++++++++");
		}
	}

}
