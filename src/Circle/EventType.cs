namespace Circle
{
	// イベントの種類（背景やパネルの出し分けに使う）
	public enum EventType
	{
		None,
		EventA,
		EventB,
		EventC,
		Boost,
		DayWeek,
	}
}
