namespace Circle.Data
{
	//人物情報クラス/
	// The per-slot arrays hold the six deck slots; deck key "1" is index 0.
	public class PeopleDetail
	{
		public string trnUserId = string.Empty;                         //ユーザーID/
		public int lastLoginUnixtime;                                   //最終ログイン時間/
		public string lastLoginDatetime = string.Empty;                 //最終ログイン日時/
		public string name = string.Empty;                              //名前/

		public int userNextExp;                                         //次のレベルまでの経験値/
		public int userCurrentExp;                                      //現在の経験値/
		public int userLevel;                                           //プレイヤーレベル/
		public int userPercent;                                         //レベルの%/

		/// <summary>
		/// Every per-slot array is fixed at six entries, so slot indexes run 0 to 5 and all arrays
		/// share them.
		/// </summary>
		public int[] mstCardIds = new int[6];                           //デッキのユニットID/
		public int[] unitLevel = new int[6];                            //ユニットレベル/
		public int[] reinforceCount = new int[6];                       //共鳴回数/
		public int[] cardLevelMaxExtend = new int[6];                   //レベル上限の拡張数/
		public int[] cardLevelMaxExtendLimit = new int[6];              //レベル上限の拡張上限/
		public int[] nextExp = new int[6];                              //次のレベルまでの経験値/
		public int[] unitLevelMax = new int[6];                         //レベル上限/
		public int[] lifes = new int[6];                                //体力/
		public int[] powers = new int[6];                               //攻撃力/

		public int totalLife;                                           //デッキの体力合計/
		public int totalPower;                                          //デッキの攻撃力合計/
		public int userDeckId;                                          //デッキID/

		/// <summary>
		/// Created up front, so readers get an object even before any data arrives.
		/// </summary>
		public AvatarParts avatarParts = new AvatarParts();             //アバター/
	}
}
