/*
 * Fades the mask image to opaque or clear over the given time and calls onEnd when the tween
 * completes, so onEnd must not be null.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Circle
{
	/// <summary>
	/// ガチャの場面転換のマスク。MaskIn で覆い、MaskOut で開く
	/// </summary>
	public class GachaMaskTransition : MonoBehaviour
	{
		public Image mask;

		public void MaskIn(float time, Action onEnd)
		{
			mask.DOFade(1f, time).OnComplete(() => onEnd());
		}

		public void MaskOut(float time, Action onEnd)
		{
			mask.DOFade(0f, time).OnComplete(() => onEnd());
		}
	}
}
