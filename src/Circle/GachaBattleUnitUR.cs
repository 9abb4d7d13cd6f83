/*
 * UR unit that plays a shared sound when it appears and always attacks with the Large effect,
 * aimed at the target's world position.
 */
using System;
using UnityEngine;
using BattleData = Circle.Data.BattleData;

namespace Circle
{
	/// <summary>
	/// ガチャバトルの UR ユニット。一体ずつ現れ、スキルのあとボスを攻撃する
	/// </summary>
	public class GachaBattleUnitUR : GachaBattleUnitBase
	{
		public static string AppearSE = "se_gacha_06";	//!< 出現の SE

		public void Setup(int unitID, int damage)
		{
			Setup(unitID, damage, null);
		}

		/// <summary>
		/// This hides the base Appear rather than overriding it, so the sound plays only when
		/// called through this type.
		/// </summary>
		public new void Appear()
		{
			SoundManager.Instance.Play(AppearSE);
			base.Appear();
		}

		public void Attack(Transform target, int sortingOffset, Action<int> onHit)
		{
			Shoot(target.position, BattleData.Type.Large, sortingOffset, onHit);
		}
	}
}
