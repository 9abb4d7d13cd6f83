using UnityEngine;

namespace Circle.MainGame
{
	// チュートリアルの手順
	public enum TutorialProcessType
	{
		None,
		UnitResonance,
		UnitResonanceYesButton,
		UnitTapCustomButton,
		UnitSave,
		UnitPowerUpButton,
		UnitPowerUpAction,
	}

	/// <summary>
	/// 画面ごとのチュートリアルの進行。進行中だけ手順を進め、進めた手順を表示する
	/// </summary>
	public class TutorialProcessManager : MonoBehaviour
	{
		public bool isTutorialProcess;
		TutorialProcessType processType;

		public bool GetIsTutorialProcess()
		{
			return isTutorialProcess;
		}

		public int GetProccesType()
		{
			return (int)processType;
		}

		// 指示していた対象を外す
		public void ResetObject()
		{
		}

		public void GotoNextProcess(TutorialProcessType type)
		{
			if (!isTutorialProcess)
				return;
			processType = type;
			Debug.Log("[tutorial] " + type);
		}

		// 演出が終わってから次の手順へ
		public void GotoNextProcessCallback()
		{
			Debug.Log("[tutorial] " + processType + " done");
		}
	}
}
