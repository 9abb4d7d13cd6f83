/*
 * Shows the rank-up fox with the given magic circle sprite and fires its animation. The animation
 * event OnRankupCompleted hides the fox and calls the callback once.
 */
using System;
using UnityEngine;

namespace Circle
{
	/// <summary>
	/// ランクアップのキツネ。元の色の魔法陣で現れ、終わりはアニメーションイベントで知らせる
	/// </summary>
	public class GachaGacya006RankupFox : MonoBehaviour
	{
		public SpriteRenderer magicCircleSprite;	//!< 魔法陣

		Action actionFinished = null;
		readonly int toRankupHash = Animator.StringToHash("ToRankup");

		public void StartAction(Sprite magicCircle, Action onFinished)
		{
			actionFinished = onFinished;
			magicCircleSprite.sprite = magicCircle;
			gameObject.SetActive(true);
			GetComponent<Animator>().SetTrigger(toRankupHash);
		}

		public void Hide()
		{
			// Dropping the callback means a fox hidden early never reports completion.
			actionFinished = null;
			gameObject.SetActive(false);
		}

		public void OnRankupCompleted()
		{
			var action = actionFinished;
			actionFinished = null;
			gameObject.SetActive(false);
			if (action != null) {
				action();
			}
		}
	}
}
