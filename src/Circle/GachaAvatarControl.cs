using System;
using UnityEngine;

namespace Circle
{
	/// <summary>
	/// Drives the avatar's appear and out triggers. Only the out animation reports completion,
	/// through an animation event.
	/// </summary>
	public class GachaAvatarControl : MonoBehaviour
	{
		/// <summary>
		/// The Animator is looked up on first use, so it must sit on this same GameObject.
		/// </summary>
		Animator cachedAnimator = null;				// インスペクタで制御するだけだから遅延させたほうが良い

		Action actionFinished = null;

		// インスペクタートリガー
		readonly int avatarOutHash = Animator.StringToHash("avatarOut");
		readonly int avatarIdleHash = Animator.StringToHash("avatarIdle");
		readonly int avatarAppearHash = Animator.StringToHash("avatarAppear");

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

		/// <summary>
		/// 表示
		/// </summary>
		public void ShowPanel()
		{
			gameObject.SetActive(true);
			return;
		}

		/// <summary>
		/// 非表示
		/// </summary>
		public void HidePanel()
		{
			gameObject.SetActive(false);
			return;
		}

		/// <summary>
		/// アニメーションを開始する
		/// </summary>
		public void StartAppearAction()
		{
			Animator.SetTrigger(avatarAppearHash);
			return;
		}

		/// <summary>
		/// アニメーションを開始する
		/// </summary>
		public void StartOutAction(Action onFinished)
		{
			// A new call replaces any callback still pending, so only the latest caller is
			// notified.
			this.actionFinished = onFinished;

			Animator.SetTrigger(avatarOutHash);
			return;
		}

		/// <summary>
		/// アウトアニメーション完了時に呼ばれるコールバック
		/// </summary>
		public void OnAvatarOutCompleted()
		{
			DoActionFinished();
			return;
		}

		void DoActionFinished()
		{
			if (actionFinished != null)
			{
				// The callback is cleared before it is run, so calling StartOutAction from inside
				// it keeps the new callback.
				var action = actionFinished;
				actionFinished = null;
				action();
			}
		}
	}
}
