// バトルの攻撃の種類。「using Circle.Data.BattleData;」と「BattleData.Type」の両方で書けるよう名前空間にする
namespace Circle.Data.BattleData
{
	// 属性相性による攻撃の強さ（Small/Normal/Large は倍率の添字）
	public enum Type
	{
		Small = 0,
		Normal = 1,
		Large = 2,
		Shield = 3,
		Miss = 4,
	}
}

namespace Circle.Data.BattleData
{
	using System.Collections.Generic;
	using Circle.MainGame;
	using Element = Circle.Data.UnitMaster.Element;

	/// <summary>
	/// 1ターンの攻撃の計算結果。プレイヤーごと、戦闘順のユニットごとに攻撃の一覧を持つ
	/// </summary>
	public class BattleData
	{
		public class PlayerAttack
		{
			public int Target;		// 敵の添字
			public int Attack;		// ダメージ
			public Type Type;		// 属性相性
		}

		/// <summary>
		/// Keyed by player; each array holds one list per unit in battle order, and SetPlayerAttack
		/// replaces a player's whole entry.
		/// </summary>
		readonly Dictionary<int, List<PlayerAttack>[]> playerAttacks = new Dictionary<int, List<PlayerAttack>[]>();

		public List<PlayerAttack> GetPlayerAttack(int player, int order)
		{
			List<PlayerAttack>[] attacks;
			// An unknown player or an order past the array end gives a new empty list rather than
			// null.
			if (playerAttacks.TryGetValue(player, out attacks) && order < attacks.Length)
			{
				return attacks[order];
			}
			return new List<PlayerAttack>();
		}

		public void ClearPlayerAttack()
		{
			playerAttacks.Clear();
		}

		/// <summary>
		/// 戦闘順のユニットが、生きている先頭の敵を 攻撃力×クリティカル倍率×属性倍率 で攻撃する。
		/// enemyHp は減らしていくので、倒した敵は次のユニットの的にならない。全て倒したあとのユニットは攻撃なし。ダメージの合計を返す
		/// </summary>
		public int SetPlayerAttack(int player, UserUnitList[] units, QuizCritical critical, int[] enemyHp, Element[] enemyElements, BattleSettings settings)
		{
			var attacks = new List<PlayerAttack>[units.Length];
			int total = 0;
			for (int i = 0; i < units.Length; i++)
			{
				attacks[i] = new List<PlayerAttack>();
				// Searched again for each unit after earlier hits, so a killed enemy is skipped;
				// -1 means all are down, and that unit's list stays empty.
				int target = System.Array.FindIndex(enemyHp, hp => hp > 0);
				if (target < 0)
				{
					continue;
				}
				var type = GetElementType(GameManager.Instance.UnitMaster.GetUnit(units[i].id).Element, enemyElements[target]);
				// CriticalRate is indexed by None minus critical, so critical equal to None uses
				// entry 0. The product is truncated to int; e.g. power 100 × 1.25 × 1.5 = 187.5
				// gives 187.
				int attack = (int)(units[i].power * settings.CriticalRate[(int)QuizCritical.None - (int)critical] * settings.GetElementRate(type));
				// HP may go below zero, and total counts the full hit; a 187 hit on an enemy with
				// 50 HP adds 187.
				enemyHp[target] -= attack;
				total += attack;
				attacks[i].Add(new PlayerAttack { Target = target, Attack = attack, Type = type });
			}
			playerAttacks[player] = attacks;
			return total;
		}

		/// <summary>
		/// 属性相性: 火は木に、木は水に、水は火に強い(Large)、逆は弱い(Small)。光と闇は互いに強い
		/// </summary>
		public static Type GetElementType(Element attacker, Element defender)
		{
			// If either side is Light or higher, the result is Large only when both are and they
			// differ; Light against Light, or Light against a lower element, is Normal.
			if (attacker >= Element.Light || defender >= Element.Light)
			{
				return attacker >= Element.Light && defender >= Element.Light && attacker != defender ? Type.Large : Type.Normal;
			}
			// Position n holds the element that value n beats. With four entries, elements below
			// Light must have values 0 to 3 for the index to fit.
			int[] strongAgainst = { 0, (int)Element.Wood, (int)Element.Fire, (int)Element.Water };
			if (strongAgainst[(int)attacker] == (int)defender)
			{
				return Type.Large;
			}
			// Otherwise the table is read the other way: if the defender beats the attacker the
			// hit is Small, else Normal.
			return strongAgainst[(int)defender] == (int)attacker ? Type.Small : Type.Normal;
		}
	}
}
