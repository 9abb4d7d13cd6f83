/*
 * Tracks the current in-screen tutorial step as a TutorialProcessType, where None means no
 * tutorial is running.
 */
using UnityEngine;

namespace Circle.MainGame
{
	// チュートリアルの手順
	public enum TutorialProcessType
	{
		None,
		Battle01AnswerSelect01,
		UnitResonance,
		UnitResonanceYesButton,
		UnitTapCustomButton,
		UnitSave,
		UnitPowerUpButton,
		UnitPowerUpAction,
	}

	/// <summary>
	/// 画面の中で進むチュートリアルの今の手順。None ならチュートリアル中ではない
	/// </summary>
	public class TutorialProcessManager : MonoBehaviour
	{
		public TutorialProcessType process = TutorialProcessType.None;

		public bool GetIsTutorialProcess()
		{
			return process != TutorialProcessType.None;
		}

		public int GetProccesType()
		{
			return (int)process;
		}

		// 指示していた対象を外す
		public void ResetObject()
		{
		}

		// チュートリアル中でなければ進めない（画面を開くたびに呼ばれる）
		public void GotoNextProcess(TutorialProcessType next)
		{
			// Passing None as next ends the tutorial, after which further calls do nothing.
			if (!GetIsTutorialProcess())
				return;
			Debug.LogFormat("tutorial process : {0} -> {1}", process, next);
			process = next;
		}

		// 演出が終わってから次の手順へ
		public void GotoNextProcessCallback()
		{
			// Only logs the current step; the process is left unchanged.
			Debug.Log("tutorial process done : " + process);
		}
	}
}
