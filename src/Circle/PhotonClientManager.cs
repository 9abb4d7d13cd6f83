/*
 * Holds the Photon logger and the room's players keyed by actor ID, keeping only a user ID for
 * each player.
 */
using System.Collections.Generic;

namespace Circle
{
	/// <summary>
	/// Photon の接続を持つマネージャー。ログとルームのプレイヤー(アクターID→プレイヤー)を持つ
	/// </summary>
	public class PhotonClientManager : SingletonMonoBehaviour<PhotonClientManager>
	{
		public class GamePlayer
		{
			public string userId;
		}

		public readonly PhotonLogger Logger = new PhotonLogger();

		public Dictionary<int, GamePlayer> GamePlayers = new Dictionary<int, GamePlayer>();
	}
}
