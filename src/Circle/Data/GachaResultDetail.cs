/*
 * Holds the details of one gacha draw. It carries the units that came out, the boss battle results
 * and attack list, and the boss image numbers and life used while showing the battle.
 */
using System.Collections.Generic;

namespace Circle.Data
{
	//ガチャ抽選結果の詳細/
	public class GachaResultDetail
	{
		public List<GetRewardList> getResults = new List<GetRewardList>();      //排出されたユニット/
		public List<BattleResult> battleResults = new List<BattleResult>();     //ボスバトルの結果/
		/// <summary>
		/// An attack whose id is 1 refers to getResults[0].
		/// </summary>
		public List<AttackList> attackList = new List<AttackList>();            //攻撃リスト(idはgetResultsの1始まりの番号)/
		public int bossBattleAssetNo;                                           //バトル時のボスの画像番号/
		public int bossMaxLife;                                                 //ボスの最大体力/
		public int bossResultAssetNo;                                           //結果時のボスの画像番号/
		public int carryOverDamage;                                             //持ち越しダメージ/
	}
}
