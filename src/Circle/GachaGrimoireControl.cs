/*
 * Sets the grimoire's sprite for a book colour, shows and hides it, and fires the appear and
 * colour-change animations. During the change, an animation event tells the caller when the colour
 * should switch.
 */
using System;
using UnityEngine;

namespace Circle
{
	/// <summary>
	/// 魔導書の制御。本の色の絵、出現と色変えのトリガー。色変えはアニメーションイベントで知らせる
	/// </summary>
	public class GachaGrimoireControl : MonoBehaviour
	{
		Animator cachedAnimator = null;
		Action actionChanged = null;

		readonly int toAppearHash = Animator.StringToHash("ToGrimoireAppear");
		readonly int toChangeHash = Animator.StringToHash("ToGrimoireChange");

		/// <summary>
		/// Indexed by BookColor cast to int, so sizing it by Max gives one entry for each colour
		/// listed before Max.
		/// </summary>
		public Sprite[] sprites = new Sprite[(int)GachaShowAnimation.BookColor.Max];	//!< 本の色ごとの絵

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

		public void Setup(GachaShowAnimation.BookColor bookColor)
		{
			GetComponent<SpriteRenderer>().sprite = sprites[(int)bookColor];
		}

		public void ShowPanel()
		{
			gameObject.SetActive(true);
		}

		public void HidePanel()
		{
			actionChanged = null;
			gameObject.SetActive(false);
		}

		public void StartAppearAction()
		{
			Animator.SetTrigger(toAppearHash);
		}

		/// <summary>
		/// 色変えのアニメーションを始め、色が変わる時に onChanged を呼ぶ
		/// </summary>
		public void StartChangeAction(Action onChanged)
		{
			actionChanged = onChanged;
			Animator.SetTrigger(toChangeHash);
		}

		/// <summary>
		/// 色が変わるタイミングのアニメーションイベント
		/// </summary>
		public void OnGrimoireChangeTiming()
		{
			// Cleared before the call, so each StartChangeAction reports the timing at most once,
			// and HidePanel drops a pending callback.
			var action = actionChanged;
			actionChanged = null;
			if (action != null) {
				action();
			}
		}
	}
}
