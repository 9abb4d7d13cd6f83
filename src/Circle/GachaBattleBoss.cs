/*
 * Drives the boss unit's appear, idle, death and escape animations and its hit shake. Each
 * coroutine clears its flag, starts the animation or activation, and waits until the matching On
 * method sets the flag again.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace Circle
{
	public class GachaBattleBoss : GachaBattleUnitBase
	{
		[SerializeField]
		RectTransform target;

		[SerializeField]
		Transform shadow;

		readonly int animToDeath = Animator.StringToHash("ToDeath");
		readonly int animToEscape = Animator.StringToHash("ToEscape");
		readonly int animToIdle = Animator.StringToHash("ToIdle");

		bool appeared;
		bool dead;
		bool escaped;

		Vector3 parentPosition;

		protected void Awake()
		{
			base.Awake();
		}

		public void Setup(int unitID, int sortingOffset)
		{
			// The shadow scale follows the sprite texture width, so a 300 px texture gives a scale
			// of 3.0.
			Setup(unitID, 0, () => {
				float sx = image.sprite.texture.width * 0.01f;
				shadow.localScale = new Vector3(sx, sx, 1.0f);
			});

			GachaBattle.OffsetEffectSortingOrder(gameObject, sortingOffset);
		}

		public void Idle()
		{
			gameObject.SetActive(true);
			Animator.SetTrigger(animToIdle);
		}

		public IEnumerator Appear()
		{
			appeared = false;

			gameObject.SetActive(true);

			yield return new WaitUntil(() => appeared);
		}

		public void OnAppear()
		{
			appeared = true;

			// Stored as the rest point the parent returns to after each shake.
			parentPosition = transform.parent.position;
		}

		public IEnumerator Die()
		{
			dead = false;

			Animator.SetTrigger(animToDeath);
			SoundManager.Instance.Play("se_down_01");

			yield return new WaitUntil(() => dead);
		}

		public void OnDead()
		{
			dead = true;
		}

		public IEnumerator Escape()
		{
			escaped = false;

			Animator.SetTrigger(animToEscape);
			SoundManager.Instance.Play("se_gacha_12");

			yield return new WaitUntil(() => escaped);
		}

		public void OnEscaped()
		{
			escaped = true;
		}

		public Vector3 GetTargetPosition()
		{
			return target.position;
		}

		public void Damage(int damage)
		{
			// The shake grows with damage and caps at 5000. A hit of 2000 gives strength 1.1 and
			// vibrato 18, and 5000 or more gives 2.0 and 30.
			float strength = Mathf.Min(2.0f, damage / 5000.0f * 1.5f + 0.5f);
			float vibrato = Mathf.Min(30.0f, damage / 5000.0f * 20.0f + 10.0f);
			// The parent is shaken rather than the boss itself, then eased back over 1 s.
			transform.parent.DOShakePosition(0.5f, strength, (int)vibrato, 90.0f, false, true).OnComplete(() => {
				transform.parent.DOMove(parentPosition, 1);
			});
		}
	}
}
