/*
 * Describes one unit as it appears in a reward or a result. It mirrors much of UserUnitList under
 * different names, for example level for unitLevel and levelMax for unitLevelMax. It adds master
 * values such as rarity, element and name. The add-prefixed fields give how much a growth step
 * changed each value.
 */
namespace Circle.Data
{
	//ユニット詳細クラス/
	public class UnitDetail
	{
		public int getUnixTime;                                         //入手した時間/
		public int currentExp;                                          //現在の経験値/
		public int deleteExpBonus;                                      //合成時の経験値ボーナス/
		public int favoriteFlg;                                         //お気に入りフラグ/

		/// <summary>
		/// Matches UserUnitList.id, which GameData.SaveUnitNewFlag uses to build its PlayerPrefs
		/// key.
		/// </summary>
		public int mstUnitId;                                           //ユニットマスタID/
		public int level;                                               //レベル/
		public int levelMax;                                            //レベル上限/
		public int reinforceCount;                                      //共鳴回数/
		public int nextExp;                                             //次のレベルまでの経験値/
		public int life;                                                //体力/
		public int power;                                               //攻撃力/
		public int unitRare;                                            //レアリティ/
		public string name = string.Empty;                              //ユニット名/
		public string comment = string.Empty;                           //コメント/
		public int element;                                             //属性/
		public int unitLevelType;                                       //レベルの成長タイプ/
		public int cardLevelMaxExtend;                                  //レベル上限の拡張数/
		public int cardLevelMaxExtendLimit;                             //レベル上限の拡張上限/

		public bool firstFlg;                                           //初めて入手したかどうか/
		/// <summary>
		/// This field is a bool, but UserUnitList.newFlg is an int that SaveUnitNewFlag sets to 1
		/// or 0, so copying between the two needs a conversion.
		/// </summary>
		public bool newFlg;                                             //新規フラグ/
		public int addCurrentExp;                                       //増えた経験値/
		public int addUnitLevel;                                        //上がったレベル/
		public int addReinforceCount;                                   //増えた共鳴回数/
		public int addLife;                                             //増えた体力/
		public int addPower;                                            //増えた攻撃力/
		public int addBreakLevel;                                       //限界突破で増えたレベル/
	}
}
