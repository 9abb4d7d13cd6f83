// バトルの攻撃の種類。「using Circle.Data.BattleData;」と「BattleData.Type」の両方で書けるよう名前空間にする
namespace Circle.Data.BattleData
{
	// 属性相性による攻撃の強さ（Small/Normal/Large は倍率の添字）
	public enum Type
	{
		Small = 0,
		Normal = 1,
		Large = 2,
		Shield = 3,
		Miss = 4,
	}
}
