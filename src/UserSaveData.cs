/// <summary>
/// 端末に残すユーザーの設定
/// </summary>
[System.Serializable]
public class UserSaveData
{
	// スタミナ回復のプッシュ通知を受け取るか
	public bool IsPushLife { get; set; } = true;

	// 討伐スタミナ回復のプッシュ通知を受け取るか
	public bool IsPushEventLife { get; set; } = true;

	// この端末のユーザーを表す UUID。登録のときに作る
	public string UUID { get; set; } = string.Empty;

	// シーンごとのチュートリアルを見たか (id 1〜10 を 0〜9 に。1 で見た)
	public int[] TutorialForScenes { get; set; }

	// 初回のガチャバトルの説明を見たか
	public bool HasFirstBattleGahcaDone { get; set; }

	// マルチプレイで端末を振動させるか
	public bool IsMultiPlayVibration { get; set; } = true;

	// イベントシナリオの再生済みフラグ(キーはシナリオID)と、イベントごとに最後に見たシナリオ
	public System.Collections.Generic.Dictionary<int, bool> EventScenarioNewFlag { get; set; }
	/// <summary>
	/// The three last-scenario ids start at 0. TutorialForScenes and EventScenarioNewFlag have no
	/// initializer, so they stay null on a new object until assigned.
	/// </summary>
	public int EventALastScenarioId { get; set; }
	public int EventBLastScenarioId { get; set; }
	public int EventCLastScenarioId { get; set; }
	// エリアごとのクリアフラグとはじめのデモを見たフラグ (AreaMaster の並び)
	public bool[] IsAreaClearFlag { get; set; } = new bool[10];
	/// <summary>
	/// A new object gets ten entries. A loaded save takes the stored arrays instead, since
	/// BinaryFormatter runs no initializers.
	/// </summary>
	public bool[] IsAreaDemoFlag { get; set; } = new bool[10];
	// クエストを2倍速で進めるか
	public bool IsQuesthighSpeed { get; set; }
}
