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
		SRMin = SR,
		SRMax = SRP,
		URMin = UR,
		URMax = URP,
	}

	// ユニット画像の大きさ
	public enum UnitSize
	{
		M,
		L,
		X,
	}
}
