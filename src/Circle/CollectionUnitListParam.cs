/*
 * Carries a unit ID and a collection ID as plain public fields.
 */
namespace Circle
{
	/// <summary>
	/// Collection用ユニットリスト取得パラメータ
	/// </summary>
	public class CollectionUnitListParam
	{
		public int UnitID;
		public int CollectionId;
	}
}
