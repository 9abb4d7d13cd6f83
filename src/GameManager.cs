using UnityEngine;
using Circle.Data;

/// <summary>
/// ゲーム全体のデータとマスターデータを持つマネージャー。GameController と一緒にシーンをまたいで残る
/// </summary>
public class GameManager : SingletonMonoBehaviour<GameManager>
{
	public GameData GameData = new GameData();

	public Circle.Data.UnitMaster.UnitMaster UnitMaster { get { return GameMaster.GetData<Circle.Data.UnitMaster.UnitMaster>(); } }

	// Photon のルームにいなければシングルプレイ。ルームではマスタークライアントがホスト
	public bool IsSingleplayMode() { return !PhotonNetwork.inRoom; }
	public bool IsMultiplayHost() { return PhotonNetwork.inRoom && PhotonNetwork.isMasterClient; }
	public bool IsMultiplayGuest() { return PhotonNetwork.inRoom && !PhotonNetwork.isMasterClient; }
}
