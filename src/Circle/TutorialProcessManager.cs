using UnityEngine;

namespace Circle
{
	/// <summary>画面の中で進むチュートリアル。進行中は画面のスワイプなどを止める</summary>
	public partial class TutorialProcessManager : MonoBehaviour
	{
		public bool isTutorialProcess;

		public bool GetIsTutorialProcess()
		{
			return isTutorialProcess;
		}
	}
}
