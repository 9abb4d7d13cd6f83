/*
 * Shared behaviour for gacha battle sprites: Awake caches the Animator, and Setup records damage
 * and loads the unit picture. Appear and Disappear fire triggers, and their animation events,
 * OnUnitAppeared and OnUnitDisappeared, set the appeared and visible flags that callers poll or
 * wait on. Shoot spawns an attack effect as a child of this unit.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using BattleData = Circle.Data.BattleData;

namespace Circle
{
	/// <summary>
	/// ガチャバトルに出るユニットとボスの共通部分: 画像、アニメーター、出現と退場、攻撃エフェクト
	/// </summary>
	public class GachaBattleUnitBase : MonoBehaviour
	{
		[SerializeField] protected Image image;
		[SerializeField] protected GameObject attackEffectPrefab;

		readonly int toAppearHash = Animator.StringToHash("ToUnitAppear");
		readonly int toDisappearHash = Animator.StringToHash("ToUnitDisappear");

		Animator animator;
		int unitID;
		protected int damage;
		bool appeared;
		bool visible;

		public Animator Animator { get { return animator; } }

		protected void Awake()
		{
			animator = GetComponent<Animator>();
		}

		public void Setup(int unitID, int damage, Action onImageReady)
		{
			this.damage = damage;
			LoadImage(unitID, onImageReady);
		}

		/// <summary>
		/// ユニット assetNo の画像を読み、このユニットを assetNo にする
		/// </summary>
		public void LoadImage(int assetNo, Action onLoaded)
		{
			unitID = assetNo;
			GameManager.Instance.UnitImageMaster.StartGetImageAsync(assetNo, sprite => {
				image.sprite = sprite;
				if (onLoaded != null) {
					onLoaded();
				}
			});
		}

		public int GetUnitID()
		{
			return unitID;
		}

		/// <summary>
		/// Clears appeared first, so IsAppeared stays false until this appearance's animation event
		/// arrives.
		/// </summary>
		public void Appear()
		{
			appeared = false;
			visible = true;
			gameObject.SetActive(true);
			Animator.SetTrigger(toAppearHash);
		}

		public bool IsAppeared()
		{
			return appeared;
		}

		public bool IsVisible()
		{
			return visible;
		}

		public void OnUnitAppeared()
		{
			appeared = true;
		}

		/// <summary>
		/// Waits until OnUnitDisappeared clears visible. Because visible starts false, calling this
		/// before any Appear returns at once.
		/// </summary>
		public IEnumerator Disappear()
		{
			Animator.SetTrigger(toDisappearHash);
			yield return new WaitWhile(() => visible);
		}

		public void OnUnitDisappeared()
		{
			visible = false;
			gameObject.SetActive(false);
		}

		/// <summary>
		/// 攻撃エフェクトを飛ばす。ダメージ 0 は外れ
		/// </summary>
		protected void Shoot(Vector2 enemyPos, BattleData.Type type, int sortingOffset, Action<int> onHit)
		{
			var effect = GachaBattle.Instantiate(attackEffectPrefab, transform, false).GetComponent<GachaBattleAttackEffect>();
			// Damage of 0 or less turns any requested type into Miss.
			effect.Attack(unitID, enemyPos, damage, damage > 0 ? type : BattleData.Type.Miss, sortingOffset, onHit);
		}
	}
}
