/// <summary>
/// 端末に残すユーザーの設定
/// </summary>
public class UserSaveData
{
	// スタミナ回復のプッシュ通知を受け取るか
	public bool IsPushLife { get; set; } = true;

	// 討伐スタミナ回復のプッシュ通知を受け取るか
	public bool IsPushEventLife { get; set; } = true;

	// エリアごとのクリアフラグとはじめのデモを見たフラグ (AreaMaster の並び)
	public bool[] IsAreaClearFlag { get; set; } = new bool[10];
	public bool[] IsAreaDemoFlag { get; set; } = new bool[10];
}
