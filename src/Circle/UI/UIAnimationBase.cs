/*
 * Shows or hides the object at once and then runs the callback if one is given, so callers keep
 * the same in/out contract without any animation.
 */
using System;
using UnityEngine;

namespace Circle.UI
{
	/// <summary>
	/// UI の入退場演出。演出は空の代替なので、入場は表示して、退場は隠してからコールバックを呼ぶ
	/// </summary>
	public class UIAnimationBase : MonoBehaviour
	{
		public void AnimationIn(Action callback)
		{
			gameObject.SetActive(true);
			if (callback != null)
				callback();
		}

		public void AnimationOut(Action callback)
		{
			gameObject.SetActive(false);
			if (callback != null)
				callback();
		}
	}
}
