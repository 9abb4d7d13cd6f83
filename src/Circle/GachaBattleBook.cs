/*
 * Shows the book effect and lets a coroutine wait for it: Appear applies the sorting offset,
 * activates the object and blocks until OnAppear sets the flag, and WalkOut removes the object.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Circle
{
	public class GachaBattleBook : MonoBehaviour
	{
		bool appeared;
		Animator animator;
		protected Animator Animator
		{
			get
			{
				if (animator == null)
				{
					animator = GetComponent<Animator>();
				}
				return animator;
			}
		}

		public IEnumerator Appear(int sortingOffset)
		{
			GachaBattle.OffsetEffectSortingOrder(gameObject, sortingOffset);
			gameObject.SetActive(true);
			yield return new WaitUntil(() => appeared);
		}
		public void OnAppear()
		{
			appeared = true;
		}

		public void WalkOut(float duration)
		{
			gameObject.SetActive(false);

			Destroy(gameObject);
		}

	}
}
