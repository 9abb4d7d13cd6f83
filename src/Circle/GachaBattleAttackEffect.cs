/*
 * Plays one player attack. It spawns a projectile effect chosen by the unit's element and the
 * attack size as a child, then flies this object along a randomized curved path to the enemy. On
 * arrival it either shows a hit effect and a damage number and reports the damage through onHit,
 * or plays the shared miss animation. Timed steps then destroy the projectile and finally this
 * object, so each instance serves one Attack call.
 */
using System;
using Circle.Data;
using BattleData = Circle.Data.BattleData;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Circle
{
	public class GachaBattleAttackEffect : MonoBehaviour
	{

		[SerializeField]
		int index;

		[SerializeField]
		Data.BattleImageData battleImageData;
		[SerializeField]
		GameObject damageNumberPrefab;
		[SerializeField]
		GameObject damageMiss;


		/// <summary>
		/// Timeline: the start sound plays and the object activates, the flight takes 0.35 s, the
		/// hit is handled, the projectile is destroyed 0.5 s later, and this object is destroyed
		/// 1.5 s after that.
		/// </summary>
		public void Attack(int unitId, Vector2 enemyPos, int damage, BattleData.Type type, int sortingOffset, Action<int> onHit)
		{

			Data.UnitMaster.Unit unit = GameManager.Instance.UnitMaster.GetUnit(unitId);
			Data.UnitMaster.Element unitElement = unit.Element;

			// The start position is set before pos0 is read, so pos0 is the world position after
			// this offset.
			transform.localPosition = new Vector2(0.0f, 200.0f);

			Vector2 pos0;
			Vector2 pos1;
			Vector3[] path;

			pos0 = new Vector2(transform.position.x, transform.position.y);
			// The control point is the midpoint raised 2 units, then x is scaled by 1.0 to 1.2 and
			// y is raised by up to 1. For pos0 (0,2) and an enemy at (4,0), the midpoint (2,1)
			// becomes (2,3), then x lands in 2 to 2.4 and y in 3 to 4.
			pos1 = (enemyPos + pos0) / 2.0f + new Vector2(0.0f, 2.0f);
			pos1.x *= UnityEngine.Random.Range(1.0f, 1.2f);
			pos1.y += UnityEngine.Random.Range(0.0f, 1.0f);
			path = new Vector3[] { pos1, enemyPos };

			// Element value 1 maps to index 0, and elm indexes the effect arrays and the attack
			// sound list.
			int elm = (int)unitElement - 1;
			GameObject attackEffect = null;
			switch (type)
			{
				case BattleData.Type.Small:
				// Shield, Miss and any unlisted type fall back to the small projectile.
				default:
					attackEffect = Instantiate(battleImageData.PlayerAttackEffectS[elm]);
					break;
				case BattleData.Type.Normal:
					attackEffect = Instantiate(battleImageData.PlayerAttackEffectM[elm]);
					break;
				case BattleData.Type.Large:
					attackEffect = Instantiate(battleImageData.PlayerAttackEffectL[elm]);
					break;
			}

			attackEffect.transform.SetParent(transform);
			attackEffect.transform.localScale = Vector3.one;
			attackEffect.transform.localPosition = Vector3.zero;

			// This switch has no default, so Miss and unlisted types leave hitEffect null.
			GameObject hitEffect = null;
			switch (type)
			{
				case BattleData.Type.Small:
					hitEffect = Instantiate(battleImageData.PlayerHitEffectS[elm]);
					break;
				case BattleData.Type.Normal:
					hitEffect = Instantiate(battleImageData.PlayerHitEffectM[elm]);
					break;
				case BattleData.Type.Large:
					hitEffect = Instantiate(battleImageData.PlayerHitEffectL[elm]);
					break;
				case BattleData.Type.Shield:
					hitEffect = Instantiate(battleImageData.SkillEffectShield); break;
				case BattleData.Type.Miss:
					break;
			}

			if (hitEffect != null)
			{
				hitEffect.transform.SetParent(transform);
				hitEffect.transform.localScale = Vector3.one;
				hitEffect.transform.localPosition = Vector2.zero;
				hitEffect.SetActive(false);
			}

			DOTween.Sequence()
				.OnStart(() =>
				{
					var se = new[]
					{
						"se_attack_01",
						"se_attack_02",
						"se_attack_03",
						"se_attack_04",
						"se_attack_05",
					};


					if (isActiveAndEnabled)
					{
						SoundManager.Instance.Play(se[elm]);
					}

					gameObject.SetActive(true);
				})
				.Append(transform.DOPath(path, 0.35f, PathType.CatmullRom, PathMode.Full3D, 10))
				.AppendCallback(() =>
				{
					// A Shield counts as a hit even at zero damage. A Miss type with positive
					// damage still shows a number, but no hit effect.
					if (damage > 0 || type == BattleData.Type.Shield)
					{
						if (hitEffect != null)
						{
							hitEffect.SetActive(true);
							if (isActiveAndEnabled)
							{
								SoundManager.Instance.Play("se_damage");
							}
						}

						GameObject dispDamage = GachaBattle.Instantiate(damageNumberPrefab, transform, false);
						GachaBattleDamageNumber damageNumber = dispDamage.GetComponent<GachaBattleDamageNumber>();
						damageNumber.transform.localPosition = Vector2.zero;
						damageNumber.Disp(damage,
							elm,
							type, false);

						onHit(damage);
					}
					else
					{

						// damageMiss is one reused object, so its position, scale and colour are
						// reset each time. It holds for 0.2 s, then fades over 0.3 s while rising
						// 20 units.
						damageMiss.transform.localPosition = Vector2.zero;
						damageMiss.transform.localScale = new Vector2(0.7f, 0.7f);
						damageMiss.GetComponent<Image>().color = Color.white;
						damageMiss.SetActive(true);

						DOTween.Sequence()
							.AppendInterval(0.2f)
							.Append(damageMiss.GetComponent<Image>().DOFade(0.0f, 0.3f))
							.Join(damageMiss.transform.DOLocalMoveY(damageMiss.transform.localPosition.y + 20.0f, 0.3f, false))
							.OnComplete(() =>
							{
								damageMiss.SetActive(false);
							});
					}
				})
				.AppendInterval(0.5f)
				.AppendCallback(() =>
				{
					Destroy(attackEffect);
				})
				.AppendInterval(1.5f)
				.OnComplete(() =>
				{
					Destroy(gameObject);
				});
		}
	}
}
