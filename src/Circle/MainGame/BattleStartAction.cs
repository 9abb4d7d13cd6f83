/*
 * Holds which tutorial battle is running and its step count, and passes quiz step changes on to
 * the quiz data manager. TurnText shows whose turn it is to answer.
 */
using TMPro;
using UnityEngine;

namespace Circle.MainGame
{
	/// <summary>
	/// バトル開始の演出とチュートリアルバトルの進行数
	/// </summary>
	public class BattleStartAction : MonoBehaviour
	{
		public TutorialQuizDataManager.TutorialBattle tutorialBattle = TutorialQuizDataManager.TutorialBattle.None;
		/// <summary>
		/// チュートリアルの進行数(説明を一つ進めるごとに増える)
		/// </summary>
		public int progressCount;
		public TutorialQuizDataManager tutorialQuizDataManager;

		public bool IsBattleTutorial01()
		{
			return tutorialBattle == TutorialQuizDataManager.TutorialBattle.Battle01;
		}

		/// <summary>
		/// 次のダウンロードから出題する問題を変える
		/// </summary>
		public void ChangeTutorialQuizStep(TutorialQuizDataManager.QuizStep step)
		{
			tutorialQuizDataManager.TutorialQuizStep = step;
		}
	}

	/// <summary>
	/// 誰の回答の番かの表示
	/// </summary>
	public class TurnText : MonoBehaviour
	{
		public TextMeshProUGUI text;

		public void StartAction(string playerName, bool isSelf)
		{
			text.gameObject.SetActive(true);
			// Another player's name gets the polite suffix さん; the player's own name does not.
			text.text = isSelf ? playerName + "の番です" : playerName + "さんの番です";
		}

		public void Hide()
		{
			text.gameObject.SetActive(false);
		}
	}
}
