/*
 * Holds one quiz entry: an id, question text, answer choices and commentary.
 */
using UnityEngine;

namespace Circle
{
	/// <summary>
	/// クイズデータのリスト
	/// </summary>
	public class DownloadQuizData
	{
		// クイズの選択肢の長さ
		public const int AnswerNum = 4;

		public int id;
		public string question;
		public string[] answers;
		public string commentary;
	}
}
