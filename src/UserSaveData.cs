/// <summary>
/// 端末に残すユーザーの設定
/// </summary>
public class UserSaveData
{
	// スタミナ回復のプッシュ通知を受け取るか
	public bool IsPushLife { get; set; } = true;

	// 討伐スタミナ回復のプッシュ通知を受け取るか
	public bool IsPushEventLife { get; set; } = true;

	// イベントシナリオの再生済みフラグ(キーはシナリオID)と、イベントごとに最後に見たシナリオ
	public System.Collections.Generic.Dictionary<int, bool> EventScenarioNewFlag { get; set; }
	public int EventALastScenarioId { get; set; }
	public int EventBLastScenarioId { get; set; }
	public int EventCLastScenarioId { get; set; }
}
