using UnityEngine;
using Circle.Data;

/// <summary>
/// ゲーム全体のデータとマスターデータを持つマネージャー。GameController と一緒にシーンをまたいで残る
/// </summary>
public class GameManager : SingletonMonoBehaviour<GameManager>
{
	public GameData GameData = new GameData();

	public Circle.Data.UnitMaster.UnitMaster UnitMaster { get { return GameMaster.GetData<Circle.Data.UnitMaster.UnitMaster>(); } }

	// ChangeName シーンでアバター変更を行うか（false なら名前変更）
	public bool IsChangeAvatar { get; set; }
}
