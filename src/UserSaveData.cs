/// <summary>
/// 端末に残すユーザーの設定
/// </summary>
public class UserSaveData
{
	// スタミナ回復のプッシュ通知を受け取るか
	public bool IsPushLife { get; set; } = true;

	// 討伐スタミナ回復のプッシュ通知を受け取るか
	public bool IsPushEventLife { get; set; } = true;

	// 初回のガチャバトルの説明を見たか
	public bool HasFirstBattleGahcaDone { get; set; }
}
