/*
 * Fires the shake and 003 appearance animations on one Animator and keeps a single callback.
 * Either completion event calls it once through DoActionFinished.
 */
using System;
using UnityEngine;

namespace Circle
{
	/// <summary>
	/// ガチャ演出全体（揺れ、003の出現）のトリガー。終わりはアニメーションイベントで知らせる
	/// </summary>
	public class GachaGacyaEditedControl : MonoBehaviour
	{
		Animator cachedAnimator = null;
		Action actionFinished = null;

		readonly int toShockHash = Animator.StringToHash("ToShock");
		readonly int toGacya003AppearHash = Animator.StringToHash("ToGacya003Appear");
		readonly int toNoActionHash = Animator.StringToHash("ToNoAction");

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

		public void StartShockAction(Action onFinished)
		{
			// Only one callback is held, so starting another action before this one finishes
			// replaces it, and either completion event then calls the newer one.
			actionFinished = onFinished;
			Animator.SetTrigger(toShockHash);
		}

		public void StartGacya003AppearAction(Action onFinished)
		{
			actionFinished = onFinished;
			Animator.SetTrigger(toGacya003AppearHash);
		}

		/// <summary>
		/// 何もしない状態に戻す。待っているコールバックは呼ばない
		/// </summary>
		public void StartNoAction()
		{
			actionFinished = null;
			Animator.SetTrigger(toNoActionHash);
		}

		public void OnShockCompleted()
		{
			DoActionFinished();
		}

		public void OnGacya003AppearCompleted()
		{
			DoActionFinished();
		}

		void DoActionFinished()
		{
			// Cleared before the call, so a callback that starts another action keeps that
			// action's new callback.
			var action = actionFinished;
			actionFinished = null;
			if (action != null) {
				action();
			}
		}
	}
}
