/*
 * Holds one gacha ticket entry. It records how many the player owns, the ticket's master ID, its
 * display texts, and a Unix-time window from startUnixtime to endUnixtime.
 */
namespace Circle.Data
{
	//ガチャチケットクラス/
	public class GachaList
	{
		public int currentValue;                                        //所持数/
		public int mstLotId;                                            //ガチャチケットのマスタID/
		public string name = string.Empty;                              //名前/
		public string unit = string.Empty;                              //単位/
		public string comment = string.Empty;                           //コメント/
		public int startUnixtime;                                       //開始時間/
		public int endUnixtime;                                         //終了時間/
	}
}
