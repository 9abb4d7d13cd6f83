/*
 * Holds the stacked page objects, shows and hides them by index, and runs the page-forward
 * animation. Its animation event, OnPageForwardCompleted, calls the stored callback once.
 */
using System;
using UnityEngine;

namespace Circle
{
	/// <summary>
	/// 006 のページ送り。積まれたページ（005 のページ）と、ページ送りのトリガー
	/// </summary>
	public class GachaGacya006PageControl : MonoBehaviour
	{
		Animator cachedAnimator = null;
		Action actionFinished = null;

		readonly int toPageForwardHash = Animator.StringToHash("ToPageForward");

		/// <summary>
		/// Sized by GachaShowAnimation.PageMax; every index passed to ShowPageNode or
		/// Gacya005PageControl must be within this length.
		/// </summary>
		public GachaGacya005PageControl[] pages = new GachaGacya005PageControl[GachaShowAnimation.PageMax];	//!< ページ（下から順）

		public Animator Animator
		{
			get
			{
				if (cachedAnimator == null) {
					cachedAnimator = GetComponent<Animator>();
				}
				return cachedAnimator;
			}
		}

		public void ShowPanel()
		{
			gameObject.SetActive(true);
		}

		public void HidePanel()
		{
			actionFinished = null;
			gameObject.SetActive(false);
		}

		public GachaGacya005PageControl Gacya005PageControl(int index)
		{
			return pages[index];
		}

		public void ShowPageNode(int index)
		{
			pages[index].gameObject.SetActive(true);
		}

		/// <summary>
		/// 残りページ数 rest より上のページを隠す
		/// </summary>
		public void HidePageNode(int rest)
		{
			// Hides indexes from rest upward. With 5 pages and rest 2, pages 2 to 4 are hidden and
			// 0 and 1 keep their state; a negative rest hides all of them.
			for (var i = Mathf.Max(rest, 0); i < pages.Length; i++) {
				pages[i].gameObject.SetActive(false);
			}
		}

		public void HideAllPageNode()
		{
			HidePageNode(0);
		}

		public void StartPageForwardAction(Action onFinished)
		{
			actionFinished = onFinished;
			Animator.SetTrigger(toPageForwardHash);
		}

		public void OnPageForwardCompleted()
		{
			var action = actionFinished;
			actionFinished = null;
			if (action != null) {
				action();
			}
		}
	}
}
