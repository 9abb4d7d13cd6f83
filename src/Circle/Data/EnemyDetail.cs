/*
 * Data record for one enemy: master id, level, element, race and rarity as ints, attack power and
 * an action pattern id. Life is stored separately for one, two, three and four players. The name
 * starts empty rather than null.
 */
namespace Circle.Data
{
	//敵詳細クラス/
	public class EnemyDetail
	{
		public int mstEnemyId;                                          //敵マスタID/
		public string name = string.Empty;                              //名前/
		public int level;                                               //レベル/
		public int element;                                             //属性/
		public int race;                                                //種族/
		public int rarity;                                              //レアリティ/
		public int life;                                                //体力/
		public int lifeP2;                                              //体力(2人)/
		public int lifeP3;                                              //体力(3人)/
		public int lifeP4;                                              //体力(4人)/
		public int power;                                               //攻撃力/
		public int enemyActionId;                                       //行動パターンID/
	}
}
