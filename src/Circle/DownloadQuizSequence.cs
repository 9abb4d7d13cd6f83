/*
 * Loads comma-separated quiz lines at Start, shows one question with its answers in shuffled
 * order, and checks each tap through the shuffle map. order links screen positions to answer
 * indexes and is rebuilt on every ShowQuiz, so OnClickAnswer relies on ShowQuiz having run. The
 * question index wraps around, and EndDownload only changes the end text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Circle
{
	/// <summary>
	/// ダウンロード中に遊ぶクイズ。Resources の DownloadQuizData（id,問題,答え4つ,解説。最初の答えが正解）を
	/// 順に出し、答えの並びは毎回混ぜる。ダウンロードが終わると完了を表示する
	/// </summary>
	public class DownloadQuizSequence : MonoBehaviour
	{
		public TMPro.TextMeshProUGUI questionText;
		public TMPro.TextMeshProUGUI[] answerTexts;
		public TMPro.TextMeshProUGUI commentaryText;
		public TMPro.TextMeshProUGUI endText;

		List<DownloadQuizData> quizList = new List<DownloadQuizData>();
		int quizIndex;
		// 表示の位置 → 答えの番号（0 が正解）
		int[] order;
		System.Random random = new System.Random();

		void Start()
		{
			TextAsset data = Resources.Load<TextAsset>("DownloadQuizData");
			// Splitting on both CR and LF with RemoveEmptyEntries handles either line ending and
			// skips blank lines.
			foreach (string line in data.text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] column = line.Split(',');
				quizList.Add(new DownloadQuizData
				{
					id = int.Parse(column[0]),
					question = column[1],
					answers = column.Skip(2).Take(DownloadQuizData.AnswerNum).ToArray(),
					commentary = column[2 + DownloadQuizData.AnswerNum],
				});
			}
			ShowQuiz();
		}

		void ShowQuiz()
		{
			DownloadQuizData quiz = quizList[quizIndex];
			questionText.text = "Q" + quiz.id + ". " + quiz.question;
			// Sorting the indexes by random keys shuffles them; the position where order holds 0
			// shows the correct answer.
			order = Enumerable.Range(0, DownloadQuizData.AnswerNum).OrderBy(i => random.Next()).ToArray();
			for (int i = 0; i < DownloadQuizData.AnswerNum; i++)
			{
				answerTexts[i].text = (i + 1) + ". " + quiz.answers[order[i]];
			}
			commentaryText.text = string.Empty;
		}

		/// <summary>
		/// 表示の num 番目（0 から）の答えを選ぶ
		/// </summary>
		public void OnClickAnswer(int num)
		{
			// Compares with 0 because the file's first answer is the correct one; with order {2,
			// 0, 3, 1}, num 1 is correct.
			bool isCorrect = order[num] == 0;
			SoundManager.Instance.Play(isCorrect ? "se_correct_02" : "se_incorrect_01");
			commentaryText.text = (isCorrect ? "正解！" : "不正解… 正解は " + quizList[quizIndex].answers[0]) + "\n" + quizList[quizIndex].commentary;
		}

		/// <summary>
		/// 次の問題へ。最後まで出したら最初に戻る
		/// </summary>
		public void OnClickNext()
		{
			// The modulo wraps from the last question back to index 0.
			quizIndex = (quizIndex + 1) % quizList.Count;
			ShowQuiz();
		}

		/// <summary>
		/// ダウンロード完了の表示
		/// </summary>
		public void EndDownload()
		{
			endText.text = "ダウンロードが完了しました";
		}
	}
}
