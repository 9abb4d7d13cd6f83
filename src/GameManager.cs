using UnityEngine;
using Circle.Data;

/// <summary>
/// ゲーム全体のデータとマスターデータを持つマネージャー。GameController と一緒にシーンをまたいで残る
/// </summary>
public class GameManager : SingletonMonoBehaviour<GameManager>
{
	public GameData GameData = new GameData();

	public Circle.Data.UnitMaster.UnitMaster UnitMaster { get { return GameMaster.GetData<Circle.Data.UnitMaster.UnitMaster>(); } }

	public AvatarPartsMaster AvatarPartsMaster { get { return GameMaster.GetData<AvatarPartsMaster>(); } }
	public AvatarPartsIconImageMaster AvatarPartsIconImageMaster { get { return GameMaster.GetData<AvatarPartsIconImageMaster>(); } }
	public AreaMaster AreaMaster { get { return GameMaster.GetData<AreaMaster>(); } }
}
