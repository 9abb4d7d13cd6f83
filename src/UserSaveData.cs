/// <summary>
/// 端末に残すユーザーの設定
/// </summary>
public class UserSaveData
{
	// スタミナ回復のプッシュ通知を受け取るか
	public bool IsPushLife { get; set; } = true;

	// 討伐スタミナ回復のプッシュ通知を受け取るか
	public bool IsPushEventLife { get; set; } = true;

	// マルチプレイで端末を振動させるか
	public bool IsMultiPlayVibration { get; set; } = true;
}
