using System;
using UnityEngine;

namespace Circle
{
	/// <summary>
	/// マルチプレイの記録点
	/// </summary>
	public class PhotonLogger
	{
		public enum LogPoint
		{
			SygnifyEnterQuiz,
			SyncEnterQuiz,
			WaitQuizAnswer,
		}

		public LogPoint LastLogPoint { get; set; }

		public void AddLog(string log)
		{
			Debug.Log("[photon log] " + log);
		}
	}

	/// <summary>
	/// マルチプレイのクイズ同期(Photon のルーム内でプレイヤーの入場と回答をやりとりする)。
	/// Photon はオフラインの代役なのでルームに入ることはなく、ここでは自分一人: 入場を知らせる相手はおらず、
	/// 全員そろっている扱いで、他のプレイヤーの回答もスキル要求も届かない
	/// </summary>
	public class QuizClient : Photon.PunBehaviour
	{
		public static QuizClient Instance { get; private set; }

		public readonly PhotonLogger Logger = new PhotonLogger();

		void Awake()
		{
			Instance = this;
		}

		void OnDestroy()
		{
			if (Instance == this)
			{
				Instance = null;
			}
		}

		public void WriteLogPoint(PhotonLogger.LogPoint logPoint)
		{
			Logger.LastLogPoint = logPoint;
			Logger.AddLog(logPoint.ToString());
		}

		public void SygnifyEnterQuiz()
		{
		}

		public bool IsAllPlayerSameQuizScene()
		{
			return !PhotonNetwork.inRoom;
		}

		public void ClearAllPlayerQuizPlaceFlag()
		{
		}

		/// <summary>
		/// 届いた他のプレイヤーのそのラウンドの回答を apply(プレイヤー番号, ボタン位置, 回答時間ms) に渡す
		/// </summary>
		public void ApplyQuizSelectStatus(int roundNo, Action<int, int, int> apply)
		{
		}

		public void ResetQuizSelectResult()
		{
		}

		public void ResetActiveSkillRequest()
		{
		}
	}
}
