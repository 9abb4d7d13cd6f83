/*
 * Keeps the unit master list in a ScriptableObject and derives stats and costs from it. Life and
 * power grow linearly with level and reinforce count. Power-up cost adds up a per-rarity rate
 * times each level passed. Bonus rates come from GameData.unitBonusList, filtered by the current
 * Unix time. Each per-ID method goes through GetUnit, which returns null for an unknown ID, so
 * those methods need an ID that exists in units.
 */
using System.Collections.Generic;
using UnityEngine;

// ユニットのマスターデータ。型は名前空間 Circle.Data.UnitMaster にまとめ、
// 「UnitMaster.Element」とも「using Circle.Data.UnitMaster;」とも書けるようにする
namespace Circle.Data.UnitMaster
{
	public class Unit
	{
		public int Id;
		public string Name;
		public int Life;				// レベル1の体力
		public int Power;				// レベル1の攻撃力
		public int LifeUp;				// 1レベルごとの体力の伸び
		public int PowerUp;				// 1レベルごとの攻撃力の伸び
		public int ReinforceLife;		// 強化1回ごとの体力の伸び
		public int ReinforcePower;		// 強化1回ごとの攻撃力の伸び
		public Element Element = Element.Fire;	// 属性
		public Rarity Rarity = Rarity.N;	// レアリティ
		public UnitSize Size = UnitSize.M;	// 画像の大きさ
		public string OpenDate;			// 図鑑の解禁日
		public int CollectionId;		// 図鑑の並び
		public int ReinforceMax;		// 共鳴の上限
		public int LeaderSkillId;
	}

	public class UnitMaster : ScriptableObject
	{
		public List<Unit> units = new List<Unit>();

		public Unit GetUnit(int id)
		{
			return units.Find(u => u.Id == id);
		}

		public int GetLife(int id, int level, int reinforce)
		{
			var unit = GetUnit(id);
			// Level 1 adds no growth. For example, Life 100, LifeUp 10 and ReinforceLife 5 at
			// level 3 with 2 reinforces give 100 + 20 + 10 = 130.
			return unit.Life + unit.LifeUp * (level - 1) + unit.ReinforceLife * reinforce;
		}

		public int GetPower(int id, int level, int reinforce)
		{
			var unit = GetUnit(id);
			return unit.Power + unit.PowerUp * (level - 1) + unit.ReinforcePower * reinforce;
		}

		public List<int> MaxLevels = new List<int>();		// レアリティごとのレベル上限
		public List<int> PowerUpCosts = new List<int>();	// レアリティごとの強化Ptの単価（×レベル）

		public Dictionary<int, Unit> GetUnitMaster()
		{
			var dict = new Dictionary<int, Unit>();
			foreach (var unit in units)
				dict[unit.Id] = unit;
			return dict;
		}

		public int GetMaxLevel(int rarity)
		{
			// Indexes MaxLevels with the value passed, with no offset, so the list must have an
			// entry at that index.
			return MaxLevels[rarity];
		}

		// from から to までレベルを上げる強化Pt。1レベルごとに「単価×そのレベル」
		public int GetPowerUpCost(int from, int to, int rarity)
		{
			int cost = 0;
			// Each level from "from" up to "to" minus one costs the rate times that level: from 3
			// to 5 at rate 10 gives 30 + 40 = 70. When from is at or above to, the cost is 0.
			for (int level = from; level < to; level++)
				cost += PowerUpCosts[rarity] * level;
			return cost;
		}

		public int CalcReinforceLife(int id, int reinforce)
		{
			return GetUnit(id).ReinforceLife * reinforce;
		}

		public int CalcReinforcePower(int id, int reinforce)
		{
			return GetUnit(id).ReinforcePower * reinforce;
		}

		// 共鳴 reinforce 回目の情報。上限を超えると null
		public UnitReinforce GetUnitReinforce(int id, int reinforce)
		{
			// Counts up to ReinforceMax are accepted: with ReinforceMax 5, count 5 returns data
			// and count 6 returns null.
			if (reinforce > GetUnit(id).ReinforceMax)
				return null;
			// Life and Power here hold only the reinforce part, with no level growth.
			return new UnitReinforce { ReinforceCount = reinforce, Life = CalcReinforceLife(id, reinforce), Power = CalcReinforcePower(id, reinforce) };
		}

		// 期間中のボーナスがあるユニット
		public bool IsBonusUnit(int id)
		{
			UnitBonusList list;
			long now = GameData.GetUnixtimeNow();
			// A period covers startUnixtime inclusive up to endUnixtime exclusive, measured
			// against the device clock.
			return GameManager.Instance.GameData.unitBonusList.TryGetValue(id, out list)
				&& list.unitBonusDetail.Exists(d => d.startUnixtime <= now && now < d.endUnixtime);
		}

		public float GetBonusPointRate(int id, int level, int reinforce)
		{
			var detail = GetBonusDetail(id, reinforce);
			// pointScale is a percentage, so 150 gives 1.5; when no tier applies, the rate is 1.
			return detail == null ? 1f : detail.pointScale / 100f;
		}

		public float GetBonusPowerRate(int id, int level, int reinforce)
		{
			var detail = GetBonusDetail(id, reinforce);
			return detail == null ? 1f : detail.powerScale / 100f;
		}

		// 期間中で、共鳴回数が届いている一番上の段のボーナス
		UnitBonusDetail GetBonusDetail(int id, int reinforce)
		{
			UnitBonusList list;
			// IsBonusUnit runs first, so a unit with no period running now returns null before the
			// loop.
			if (!IsBonusUnit(id) || !GameManager.Instance.GameData.unitBonusList.TryGetValue(id, out list))
				return null;
			long now = GameData.GetUnixtimeNow();
			UnitBonusDetail found = null;
			foreach (var detail in list.unitBonusDetail)
			{
				// Among active tiers whose reinforceCount has been reached, the highest count
				// wins. Tiers at 0, 3 and 6 with reinforce 4 choose 3; when two tiers share a
				// count, the first one seen stays.
				if (detail.startUnixtime <= now && now < detail.endUnixtime && detail.reinforceCount <= reinforce
					&& (found == null || detail.reinforceCount > found.reinforceCount))
					found = detail;
			}
			return found;
		}
	}

	// 共鳴 1 段の情報
	public class UnitReinforce
	{
		public int ReinforceCount;
		public int Life;
		public int Power;
	}

	// 属性（1始まり）
	public enum Element
	{
		Fire = 1,
		Water = 2,
		Wood = 3,
		Light = 4,
		Dark = 5,
	}

	// レアリティ（N < R < SR < SRP < UR < URP の順）
	public enum Rarity
	{
		N = 1,
		R = 2,
		SR = 3,
		SRP = 4,
		UR = 5,
		URP = 6,
		/// <summary>
		/// These four names alias existing values, giving inclusive ranges SR to SRP and UR to URP.
		/// </summary>
		SRMin = SR,
		SRMax = SRP,
		URMin = UR,
		URMax = URP,
	}

	// ユニット画像の大きさ
	public enum UnitSize
	{
		/// <summary>
		/// M is 0, which is the default for Unit.Size and the case GetImageScale leaves at scale 1.
		/// </summary>
		M,
		L,
		X,
	}

	// スキルの効果（BattleImageData の演出と同じ並び）
	public enum SkillEffect
	{
		AttackUp,
		Poison,
		Paralysis,
		Drain,
		Blind,
		Seal,
		HpRecovery,
		Damage,
		Delay,
		ComboPlus,
		Shield,
		Dispel,
	}
}
