/*
 * Collects multiplayer log lines and ping samples in PhotonLogger and writes them, with the
 * connection details, to one text file per target. QuizClient is the access point the quiz flow
 * calls to announce entry, to check that every player is in the quiz scene and to read other
 * players' answers. It registers itself as Instance on Awake and clears that reference when
 * destroyed. Its log points go to the main game's log recorder, not to PhotonLogger.
 */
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

		/// <summary>
		/// SaveLog writes this into the header as Last. This class only stores it and never sets
		/// it.
		/// </summary>
		public LogPoint LastLogPoint { get; set; }

		public void AddLog(string log)
		{
			Debug.Log("[photon log] " + log);
			logs.Add(log);
		}

		// 記録の対象（クエストかトレード）
		public enum LogTarget
		{
			Quest,
			Trade,
		}

		readonly System.Collections.Generic.List<string> logs = new System.Collections.Generic.List<string>();
		readonly System.Collections.Generic.List<int> pings = new System.Collections.Generic.List<int>();

		public string PhotonAccessPoint { get; set; }
		public string PhotonRoomName { get; set; }
		public string PhotonPin { get; set; }
		public string RecordStartTime { get; set; }
		public string PlayedQuestNo { get; set; }
		public string PlayerMembers { get; set; }

		public void AddPhotonPing(int ping)
		{
			pings.Add(ping);
		}

		/// <summary>
		/// 接続先・部屋・記録点・ping・ログを persistentDataPath の photonlog_対象.txt に書き出す
		/// </summary>
		public void SaveLog(LogTarget target)
		{
			// The file name uses the target's enum name, so LogTarget.Trade gives
			// photonlog_Trade.txt. WriteAllText replaces any earlier file for the same target, so
			// each file holds only the latest save.
			string path = System.IO.Path.Combine(Application.persistentDataPath, "photonlog_" + target + ".txt");
			System.IO.File.WriteAllText(path, string.Format("AP:{0},Room:{1},Pin:{2},Start:{3},Quest:{4},Members:{5},Last:{6},Ping:{7}\n{8}\n",
				PhotonAccessPoint, PhotonRoomName, PhotonPin, RecordStartTime, PlayedQuestNo, PlayerMembers, LastLogPoint,
				string.Join(" ", pings), string.Join("\n", logs)));
			Debug.Log("[photon log] saved " + path);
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

		void Awake()
		{
			Instance = this;
		}

		void OnDestroy()
		{
			// Only the registered instance clears the static. Destroying an older duplicate
			// therefore leaves in place the newer instance that its own Awake registered.
			if (Instance == this)
			{
				Instance = null;
			}
		}

		// 記録点はバトルのマルチプレイログ(MultiplayLogRecorder)へ
		public void WriteLogPoint(PhotonLogger.LogPoint logPoint)
		{
			MainGame.MainGame.Instance.logRecorder.WriteLogPoint(logPoint);
		}

		public void SygnifyEnterQuiz()
		{
		}

		public bool IsAllPlayerSameQuizScene()
		{
			// Outside a room there is no one to wait for, so this returns true. Inside a room it
			// returns false.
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
