using UnityEngine;
using Circle.Data;

/// <summary>
/// ゲーム全体のデータとマスターデータを持つマネージャー。GameController と一緒にシーンをまたいで残る
/// </summary>
public class GameManager : SingletonMonoBehaviour<GameManager>
{
	public GameData GameData = new GameData();

	public Circle.Data.UnitMaster.UnitMaster UnitMaster { get { return GameMaster.GetData<Circle.Data.UnitMaster.UnitMaster>(); } }

	// 演出の設定 (マスターデータ)
	public GameSetting GameSetting { get { return GameMaster.GetData<GameSetting>(); } }

	// アプリ内の Web ビュー
	public WebViewManager webViewManager = new WebViewManager();

	public Circle.Data.BgImageMaster BgImageMaster { get { return GetComponent<Circle.Data.BgImageMaster>(); } }

	public Circle.Data.UnitImageMaster UnitImageMaster { get { return GetComponent<Circle.Data.UnitImageMaster>(); } }

	public Circle.Data.UnitIconImageMaster UnitIconImageMaster { get { return GetComponent<Circle.Data.UnitIconImageMaster>(); } }

	public Circle.Data.NpcAvatarMaster NpcAvatarMaster { get { return GetComponent<Circle.Data.NpcAvatarMaster>(); } }

	// ChangeName シーンでアバター変更を行うか（false なら名前変更）
	public bool IsChangeAvatar { get; set; }

	// Photon のルームにいなければシングルプレイ。ルームではマスタークライアントがホスト
	public bool IsSingleplayMode() { return !PhotonNetwork.inRoom; }
	public bool IsMultiplayHost() { return PhotonNetwork.inRoom && PhotonNetwork.isMasterClient; }
	public bool IsMultiplayGuest() { return PhotonNetwork.inRoom && !PhotonNetwork.isMasterClient; }
}
