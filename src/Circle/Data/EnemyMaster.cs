/*
 * Enemy master data in its own namespace: an Enemy record defaulting to Fire and size M, and
 * per-enemy Action entries. A ScriptableObject looks both up by enemy id. GetEnemy returns the
 * first match or null, while GetAction returns every action for the id, or an empty list.
 */
using System.Collections.Generic;
using UnityEngine;

// 敵のマスターデータ。UnitMaster と同じく名前空間 Circle.Data.EnemyMaster に型とマスターをまとめる
namespace Circle.Data.EnemyMaster
{
	// 敵画像の大きさ（横幅は Enemies の表）
	public enum EnemySize
	{
		T,
		S,
		M,
		L,
		X,
	}

	public class Enemy
	{
		public int Id;
		public string Name;
		public int Life;
		public UnitMaster.Element Element = UnitMaster.Element.Fire;
		public EnemySize Size = EnemySize.M;
		public bool Boss;
	}

	// 敵の行動: Interval ターンごとに Power の攻撃。Preemptive なら最初のターンから攻撃する
	public class Action
	{
		public int EnemyId;
		/// <summary>
		/// The default of 1 means an attack every turn.
		/// </summary>
		public int Interval = 1;
		public int Power;
		public bool Preemptive;
	}

	public class EnemyMaster : ScriptableObject
	{
		public List<Enemy> enemies = new List<Enemy>();
		public List<Action> actions = new List<Action>();

		public Enemy GetEnemy(int id)
		{
			return enemies.Find(e => e.Id == id);
		}

		public List<Action> GetAction(int id)
		{
			return actions.FindAll(a => a.EnemyId == id);
		}
	}
}

// スキルの効果データ。味方のアクティブスキルと敵のスキルで同じ効果の種類を持つ
namespace Circle.Data.ActiveSkillMaster
{
	public class EffectData
	{
		/// <summary>
		/// Each skill namespace declares its own EffectData with this one field, so the two are
		/// distinct types despite the same shape.
		/// </summary>
		public UnitMaster.SkillEffect Effect;
	}
}

namespace Circle.Data.EnemySkillMaster
{
	public class EffectData
	{
		public UnitMaster.SkillEffect Effect;
	}
}
