/*
 * UI parts of a quiz round. The question panel holds the question text, the answer rate and the
 * time bar. The result panel shows the correct or wrong banner, spawns critical effects and
 * reports back after a fixed delay. IQuizAnswerPanel is the set of phase calls the quiz flow makes
 * on any answer panel; QuizAnswerPanel turns them into enabling the buttons only while a question
 * is shown. The ○×, ordering and input variants add ways to reveal the correct answer, and they
 * take their labels from a QuizAnswerRule on the same object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Circle.MainGame;

namespace Circle
{
	/// <summary>
	/// 問題文、正解率、タイムバーの枠
	/// </summary>
	public class QuizQuestionPanel : MonoBehaviour
	{
		public QuizTimebar timeBar;
		public TextMeshProUGUI questionText;
		public TextMeshProUGUI answerRateText;

		/// <summary>
		/// The question is kept apart from questionText so that SetQuestionText can store the next
		/// question before StartQuestionIn puts it on screen.
		/// </summary>
		string question = string.Empty;

		public QuizTimebar TimeBar { get { return timeBar; } }

		public void ShowPanel() { gameObject.SetActive(true); }
		public void HidePanel() { gameObject.SetActive(false); }

		public void StartFrameIn() { }
		public void StartFrameOut() { }

		public void SetQuestionText(string text)
		{
			question = text;
		}

		public void StartQuestionIn()
		{
			questionText.text = question;
		}

		/// <summary>
		/// 問題文を最後まで出す(出し切っていれば何もしない)
		/// </summary>
		public void CompleteQuestionText()
		{
			if (questionText.text != question)
			{
				questionText.text = question;
			}
		}

		public void ShowAnswerRate(int rate)
		{
			// For example, a rate of 75 shows 正解率 75%.
			answerRateText.text = string.Format("正解率 {0}%", rate);
		}
	}

	/// <summary>
	/// 正解・不正解の表示。表示しきったらコールバックする
	/// </summary>
	public class QuizResultPanel : MonoBehaviour
	{
		const float ResultInTime = 1.0f;

		public TextMeshProUGUI resultText;
		public GameObject criticalEffectPrefab;

		readonly List<GameObject> effects = new List<GameObject>();

		public void ShowPanel() { gameObject.SetActive(true); }
		public void HidePanel() { gameObject.SetActive(false); }

		public void StartResultCorrectIn(QuizCritical critical, bool isAllCorrect, Action onCompleted)
		{
			string text = "正解！";
			// High adds the high-critical word and any other non-None value adds the plain one.
			// With isAllCorrect also set, High gives 正解！ ハイクリティカル 全員正解.
			if (critical != QuizCritical.None)
			{
				text += critical == QuizCritical.High ? " ハイクリティカル" : " クリティカル";
				// Each critical result spawns one effect as a child of this panel. The effect
				// stays in effects until DestroyEffects removes them all.
				effects.Add(Instantiate(criticalEffectPrefab, transform));
			}
			if (isAllCorrect)
			{
				text += " 全員正解";
			}
			resultText.text = text;
			StartCoroutine(WaitResultIn(onCompleted));
		}

		public void StartResultIncorrectIn(Action onCompleted)
		{
			resultText.text = "不正解…";
			StartCoroutine(WaitResultIn(onCompleted));
		}

		IEnumerator WaitResultIn(Action onCompleted)
		{
			// WaitForSeconds follows scaled time, so a time scale of zero holds the callback back.
			// Each Start...In call runs its own wait and then calls its own callback.
			yield return new WaitForSeconds(ResultInTime);
			onCompleted();
		}

		public void DestroyEffects()
		{
			foreach (var effect in effects)
			{
				Destroy(effect);
			}
			effects.Clear();
		}
	}

	public interface IQuizAnswerPanel
	{
		void ShowPanel();
		void HidePanel();
		void StartFrameIn();
		void StartQuestionIn();
		void SetupAnswers(QuizRecord record);
		void StartResultCorrectIn();
		void StartResultIncorrectIn();
		void StartFrameOutForBattleClear();
		void StartFrameOut();
	}

	/// <summary>
	/// 四択の回答ボタン。ボタンの文言は同じオブジェクトのルールが決めた並びで出す
	/// </summary>
	public class QuizAnswerPanel : MonoBehaviour, IQuizAnswerPanel
	{
		public Button[] answerButtons;

		public void ShowPanel() { gameObject.SetActive(true); }
		public void HidePanel() { gameObject.SetActive(false); }

		public void StartFrameIn() { SetButtonsInteractable(false); }
		public void StartQuestionIn() { SetButtonsInteractable(true); }
		public void StartResultCorrectIn() { SetButtonsInteractable(false); }
		public void StartResultIncorrectIn() { SetButtonsInteractable(false); }
		public void StartFrameOutForBattleClear() { SetButtonsInteractable(false); }
		public void StartFrameOut() { }

		public void SetupAnswers(QuizRecord record)
		{
			// The labels come from the rule component, not from the record passed in. The rule
			// must already have set ButtonLabels for this question.
			string[] labels = GetComponent<QuizAnswerRule>().ButtonLabels;
			for (int i = 0; i < answerButtons.Length; i++)
			{
				// Buttons past the label count are hidden. For example, four buttons with two
				// labels leave buttons 2 and 3 inactive.
				answerButtons[i].gameObject.SetActive(i < labels.Length);
				if (i < labels.Length)
				{
					SetLabel(i, labels[i]);
				}
			}
		}

		public void SetButtonsInteractable(bool interactable)
		{
			foreach (var button in answerButtons)
			{
				button.interactable = interactable;
			}
		}

		protected void SetLabel(int position, string text)
		{
			// The true argument finds the label even when its child object is inactive.
			answerButtons[position].GetComponentInChildren<TextMeshProUGUI>(true).text = text;
		}
	}

	/// <summary>
	/// ○×の回答ボタン(0:○ 1:×)
	/// </summary>
	public class QuizAnswer2Panel : QuizAnswerPanel
	{
		public void ShowCorrectAnswer()
		{
			int position = GetComponent<QuizAnswer2Rule>().CorrectPosition;
			// The text is built from the rule's label, not from the current button text, so a
			// repeat call still shows the prefix only once.
			SetLabel(position, "正解 " + GetComponent<QuizAnswerRule>().ButtonLabels[position]);
		}
	}

	/// <summary>
	/// 数字(順番当て)の回答ボタン
	/// </summary>
	public class QuizAnswer6Panel : QuizAnswerPanel
	{
		public void ShowCorrectAnswer(int[] correctButtonMap)
		{
			string[] labels = GetComponent<QuizAnswerRule>().ButtonLabels;
			// correctButtonMap[order] is the button for that place in the order. With {2, 0, 1},
			// button 2 shows 1:, button 0 shows 2: and button 1 shows 3:, each followed by its
			// rule label.
			for (int order = 0; order < correctButtonMap.Length; order++)
			{
				int position = correctButtonMap[order];
				SetLabel(position, (order + 1) + ": " + labels[position]);
			}
		}
	}

	/// <summary>
	/// 入力クイズ。ボタンは文字盤のキー
	/// </summary>
	public class QuizAnswerInputPanel : QuizAnswerPanel
	{
		public QuizCharBoardControl charBoardControl;
	}

	/// <summary>
	/// 入力中の文字と模範解答の表示
	/// </summary>
	public class QuizCharBoardControl : MonoBehaviour
	{
		public TextMeshProUGUI inputText;

		public void SetInputText(string text)
		{
			inputText.text = text;
		}

		public void ShowCorrectAnswer(string modelAnswer)
		{
			inputText.text = "正解 " + modelAnswer;
		}
	}
}
