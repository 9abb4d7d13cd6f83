/*
 * Unit that stores a start position and a battle position and moves between them, snapping when
 * the duration is zero or less. It picks its attack size from damageRatio.
 */
using System;
using DG.Tweening;
using UnityEngine;
using BattleData = Circle.Data.BattleData;

namespace Circle
{
	/// <summary>
	/// ガチャバトルの R/SR ユニット。本から出て並び、行進してボスを攻撃する
	/// </summary>
	public class GachaBattleUnit : GachaBattleUnitBase
	{
		readonly int toAppear2Hash = Animator.StringToHash("ToUnitAppear2");

		Vector2 initPos;
		Vector2 battlePos;
		float damageRatio;

		public void Setup(int unitID, Vector2 initPos, Vector2 battlePos, int damage, float damageRatio)
		{
			// Passes no image callback; the base call records damage and the unit ID and starts
			// loading the picture.
			Setup(unitID, damage, null);
			this.initPos = initPos;
			this.battlePos = battlePos;
			this.damageRatio = damageRatio;
		}

		public void Appear2()
		{
			Animator.SetTrigger(toAppear2Hash);
		}

		public void MoveToInitialPosition(float duration)
		{
			MoveTo(initPos, duration);
		}

		public void MoveToBattlePosition(float duration)
		{
			MoveTo(battlePos, duration);
		}

		void MoveTo(Vector2 pos, float duration)
		{
			if (duration <= 0f) {
				transform.localPosition = pos;
			} else {
				transform.DOLocalMove(pos, duration);
			}
		}

		/// <summary>
		/// 攻撃の倍率（攻撃時エフェクトのスケール）で攻撃の大きさを決めて撃つ
		/// </summary>
		public void Attack(Vector2 enemyPos, int sortingOffset, Action<int> onHit)
		{
			// Below 1 gives Small, above 1 gives Large and exactly 1 gives Normal, so 0.8 is Small
			// and 1.5 is Large. The base still turns the type into Miss when damage is 0 or less.
			var type = damageRatio < 1f ? BattleData.Type.Small : (damageRatio > 1f ? BattleData.Type.Large : BattleData.Type.Normal);
			Shoot(enemyPos, type, sortingOffset, onHit);
		}
	}
}
