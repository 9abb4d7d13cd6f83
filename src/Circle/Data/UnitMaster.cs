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
			return unit.Life + unit.LifeUp * (level - 1) + unit.ReinforceLife * reinforce;
		}

		public int GetPower(int id, int level, int reinforce)
		{
			var unit = GetUnit(id);
			return unit.Power + unit.PowerUp * (level - 1) + unit.ReinforcePower * reinforce;
		}
	}
}
