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

	// ユニット画面と図鑑で読むマスター
	public UnitIconImageMaster UnitIconImageMaster { get { return GameMaster.GetData<UnitIconImageMaster>(); } }
	public ItemGameMoneyMaster ItemGameMoneyMaster { get { return GameMaster.GetData<ItemGameMoneyMaster>(); } }
	public LeaderSkillMaster LeaderSkillMaster { get { return GameMaster.GetData<LeaderSkillMaster>(); } }
}
