/*
 * Holds one owned unit as the server lists it. GameData keeps these in userUnitList, and
 * SaveUnitNewFlag rewrites newFlg from PlayerPrefs.
 */
namespace Circle.Data
{
	//所持ユニットリストクラス/
	public class UserUnitList
	{
		/// <summary>
		/// SaveUnitNewFlag appends this id to "unitNewFlg" to make the unit's PlayerPrefs key.
		/// </summary>
		public int id;                                                  //ユニットマスタID/
		public int getUnixTime;                                         //入手した時間/
		public int favoriteFlg;                                         //お気に入りフラグ/
		/// <summary>
		/// Stored as an int so SaveUnitNewFlag can pass it straight to PlayerPrefs.SetInt; for
		/// units already recorded, that method sets it to 1 or 0.
		/// </summary>
		public int newFlg;                                              //新規フラグ/
		public int currentExp;                                          //現在の経験値/
		public int deleteExpBonus;                                      //合成時の経験値ボーナス/
		public int unitLevel;                                           //レベル/
		public int unitLevelMax;                                        //レベル上限/
		public int reinforceCount;                                      //共鳴回数/
		public int cardLevelMaxExtend;                                  //レベル上限の拡張数/
		public int cardLevelMaxExtendLimit;                             //レベル上限の拡張上限/
		public int nextExp;                                             //次のレベルまでの経験値/
		public int life;                                                //体力/
		public int power;                                               //攻撃力/
		public int unitBonusCounts;                                     //ボーナス数/
	}
}
