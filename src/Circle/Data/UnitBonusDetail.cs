/*
 * Describes one tier of a time-limited unit bonus. UnitMaster picks the active tier with the
 * highest reinforceCount that does not exceed the unit's count, then divides its scales by 100.
 */
namespace Circle.Data
{
	//ユニットボーナス詳細クラス/
	public class UnitBonusDetail
	{
		public int reinforceCount;                                      //共鳴回数/
		public int lifeScale;                                           //体力の倍率/
		public int powerScale;                                          //攻撃力の倍率/
		public int pointScale;                                          //ポイントの倍率/
		public int startUnixtime;                                       //開始時間/
		public int endUnixtime;                                         //終了時間/
	}
}
