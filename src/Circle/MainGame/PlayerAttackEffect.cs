/*
 * Flies an attack effect to a target enemy over FlightTime, then applies and shows its damage
 * there and destroys itself.
 */
using DG.Tweening;
using UnityEngine;
using BattleData = Circle.Data.BattleData;

namespace Circle.MainGame
{
	/// <summary>
	/// ユニットから敵へ飛ぶ攻撃。当たると敵にダメージを与えて数字を出し、消える
	/// </summary>
	public class PlayerAttackEffect : MonoBehaviour
	{
		public const float FlightTime = 0.3f;

		public void Attack(int player, int unitId, int target, int attack, BattleData.Type type)
		{
			var enemies = MainGame.Instance.enemies;
			// The unit's Element value minus 1 is the element index passed to the enemies.
			int element = (int)GameManager.Instance.UnitMaster.GetUnit(unitId).Element - 1;
			transform.DOMove(enemies.GetEnemy(target).transform.position, FlightTime).OnComplete(() =>
			{
				Debug.LogFormat("[battle] player {0} unit {1} hits enemy {2}: {3} ({4})", player, unitId, target, attack, type);
				enemies.SetDamage(target, attack, element);
				enemies.DispDamage(target, attack, element);
				Destroy(gameObject);
			});
		}
	}
}
