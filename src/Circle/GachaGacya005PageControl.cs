/*
 * Plays one page of a ten-page animated sequence. StartPageAction fires one of ten Animator
 * triggers chosen by a zero-based page number, and StartIdleAction fires the idle trigger.
 * SetOrderInLayer stacks the page sprite and its magic-circle sprite so that lower page numbers
 * draw in front. The Animator is fetched from the same GameObject on first use and cached.
 */
using DG.Tweening;
using UnityEngine;
using Rect = UnityEngine.Rect;

namespace Circle
{
	public class GachaGacya005PageControl : MonoBehaviour
	{
		public enum Page
		{
			P1,
			P2,
			P3,
			P4,
			P5,
			P6,
			P7,
			P8,
			P9,
			P10,
			Max
		}

		public SpriteRenderer pageSprite;
		public SpriteRenderer magicCircleSprite;

		/// <summary>
		/// Trigger names are hashed once per instance, so each SetTrigger call passes an int
		/// instead of a string.
		/// </summary>
		readonly int toPage01Hash = Animator.StringToHash("ToPage01");
		readonly int toPage02Hash = Animator.StringToHash("ToPage02");
		readonly int toPage03Hash = Animator.StringToHash("ToPage03");
		readonly int toPage04Hash = Animator.StringToHash("ToPage04");
		readonly int toPage05Hash = Animator.StringToHash("ToPage05");
		readonly int toPage06Hash = Animator.StringToHash("ToPage06");
		readonly int toPage07Hash = Animator.StringToHash("ToPage07");
		readonly int toPage08Hash = Animator.StringToHash("ToPage08");
		readonly int toPage09Hash = Animator.StringToHash("ToPage09");
		readonly int toPage10Hash = Animator.StringToHash("ToPage10");
		readonly int toIdleHash = Animator.StringToHash("ToIdle");

		Animator cachedAnimator;
		public Animator Animator
		{
			get
			{
				if (cachedAnimator == null)
				{
					cachedAnimator = GetComponent<Animator>();
				}
				return cachedAnimator;
			}
		}

		public void ShowPanel()
		{
			this.gameObject.SetActive(true);
		}

		public void HidePanel()
		{
			this.gameObject.SetActive(false);
		}

		public void OnPageCompleted()
		{
		}

		public void OnMovecenterCompleted()
		{
		}

		public void StartPageAction(int pageNo)
		{
			// pageNo is zero-based: 0 fires ToPage01 and 9 fires ToPage10, while 10 or more is
			// logged and ignored.
			if (pageNo >= 10)
			{
				Debug.LogWarningFormat("Illegal pageNo:{0}", pageNo);
				return;
			}

			int[] hashes = new int[]
			{
				toPage01Hash,
				toPage02Hash,
				toPage03Hash,
				toPage04Hash,
				toPage05Hash,
				toPage06Hash,
				toPage07Hash,
				toPage08Hash,
				toPage09Hash,
				toPage10Hash
			};
			int hash = hashes[pageNo];
			this.Animator.SetTrigger(hash);
		}

		public void StartIdleAction()
		{
			this.Animator.SetTrigger(this.toIdleHash);
		}

		public void SetOrderInLayer(int pageNo)
		{
			// Each page takes two sorting slots, so its magic circle sits just above its own page
			// but below the page before it: pageNo 0 gives 20 and 21, pageNo 1 gives 18 and 19,
			// and pageNo 9 gives 2 and 3.
			int order = (10 - pageNo) * 2;
			if (pageSprite != null)
			{
				pageSprite.sortingOrder = order;
			}
			if (magicCircleSprite != null)
			{
				magicCircleSprite.sortingOrder = order + 1;
			}
		}
	}
}
