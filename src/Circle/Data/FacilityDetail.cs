/*
 * Data record for one facility: master id, level, the production origin type, the product type and
 * amount, a stock cap, display texts, the owner user id and the last update as an int unixtime.
 * Strings start empty rather than null.
 */
namespace Circle.Data
{
	//施設詳細クラス/
	public class FacilityDetail
	{
		public int id;                                                  //施設マスタID/
		public int level;                                               //レベル/
		public int generateOffsetType;                                  //生産の起点の種類/
		public int generateType;                                        //生産物の種類/
		public int generateVvalue;                                      //生産量/
		public int stock;                                               //貯蔵上限/
		public string name = string.Empty;                              //名前/
		public string comment = string.Empty;                           //コメント/
		public int trnUserId;                                           //ユーザーID/
		public int lastUpdateUnixtime;                                  //最終更新時間/
	}
}
