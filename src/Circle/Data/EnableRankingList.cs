/*
 * Data record for one ranking: master id, type, display texts, a total flag held as an int, start
 * and end unixtimes as ints, the total score and the aggregation interval. All string fields start
 * empty rather than null, so they can be shown without a null check.
 */
namespace Circle.Data
{
	//ランキング情報クラス/
	public class EnableRankingList
	{
		public int rankingId;                                           //ランキングのマスタID/
		public int rankingType;                                         //ランキングの種類/
		public string name = string.Empty;                              //名前/
		public string comment = string.Empty;                           //コメント/
		public string scoreName = string.Empty;                         //スコアの名前/
		public string scoreUnit = string.Empty;                         //スコアの単位/
		public int totalFlg;                                            //累計フラグ/
		public int startUnixtime;                                       //開始時間/
		public int endUnixtime;                                         //終了時間/
		public int totalScore;                                          //累計スコア/
		public int rankingInterval;                                     //集計間隔/
	}
}
