namespace Circle
{
	/// <summary>
	/// イベントページの種類
	/// </summary>
	public enum EventType
	{
		DayWeek,
		Boost,
		EventA,
		EventB,
		EventC,
	}

	/// <summary>
	/// クエストの種類。EventQuestController.questImageList はこの順に並ぶ
	/// </summary>
	public enum QuestType
	{
		Event_Chapter,
		Event_Stage,
		Event_Boost,
		Event_A,
		Event_B,
		Event_C,
		Weekly_Fire,
		Weekly_Water,
		Weekly_Leaf,
		Weekly_Light,
		Weekly_Dark,
		Weekly_PowerUp,
		Scenario_Chapter,
		Scenario_Stage,
	}

	/// <summary>
	/// イベントC(レイド)の画面: トップ、クエスト選択、救援一覧
	/// </summary>
	public enum EventCType
	{
		Top,
		Select,
		Relief,
	}

	/// <summary>
	/// レイドの種類: 自分のレイドか、救援に行くレイドか
	/// </summary>
	public enum RaidType
	{
		User,
		Relief,
	}
}

namespace Circle.Data
{
	/// <summary>
	/// ブースターチケットのID。サーバーのブースターIDをそのまま値に持つ
	/// </summary>
	public enum BoosterTicketID
	{
		None = 0,
	}
}
