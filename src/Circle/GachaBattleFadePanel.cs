/*
 * Fades a panel image to opaque or clear, either as a coroutine the caller waits on or started by
 * itself. A duration of zero or less sets the alpha at once.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Circle
{
	/// <summary>
	/// ガチャバトルの黒いフェード。FadeIn で覆い、FadeOut で消える
	/// </summary>
	public class GachaBattleFadePanel : MonoBehaviour
	{
		[SerializeField] Image panel;

		public void SetParent(Transform parent)
		{
			transform.SetParent(parent, false);
		}

		public IEnumerator FadeIn(float duration)
		{
			yield return Fade(1f, duration);
		}

		public IEnumerator FadeOut(float duration)
		{
			yield return Fade(0f, duration);
		}

		public void FadeOutWithoutWait(float duration)
		{
			StartCoroutine(Fade(0f, duration));
		}

		IEnumerator Fade(float alpha, float duration)
		{
			panel.gameObject.SetActive(true);
			if (duration <= 0f) {
				var color = panel.color;
				color.a = alpha;
				panel.color = color;
			} else {
				yield return panel.DOFade(alpha, duration).WaitForCompletion();
			}
			// The panel blocks clicks only while it has some opacity, so a faded-out panel stays
			// active but lets input through.
			panel.raycastTarget = alpha > 0f;
		}
	}
}
