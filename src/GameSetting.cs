using UnityEngine;

/// <summary>
/// 演出の設定 (マスターデータ)。GameManager.GameSetting で読む
/// </summary>
public class GameSetting : ScriptableObject
{
	// セリフ吹き出しの時間: [0] 吹き出しが出る秒数, [1] 1文字あたりの秒数, [2] 出し終えてから待つ秒数
	public float[] SerifDuration;
}
