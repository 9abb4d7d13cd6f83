/*
 * Shows a quiz number as one or two digit sprites with a pop-in, hold and fade-out. TitleIn clamps
 * the number to 1–99 and fills the tens and ones images from a ten-sprite table. It then scales
 * the root down from 4× to normal size over 0.2 s. On completion it waits 1.7 s, restores the
 * canvas alpha to 1 and fades it to 0 over 0.2 s.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Circle {
	public class QuizTitlePanel : MonoBehaviour {
		private const int MaxDisplayNum = 99;
		private const float TweenDuration = 0.2f;
		private const float DisplaySeconds = 1.7f;
		#region Variables
		public RectTransform imageRoot = null;
		public Image num10Image = null;
		public Image num1Image = null;
		public Sprite[] numbers = new Sprite[10];

		private CanvasGroup cachedCanvasGroup = null;

		private Color initialColor = new Color32(169, 29, 24, 255);
		#endregion

		//----------------
		private CanvasGroup CanvasGroup {
			// Looks up the CanvasGroup on first use and caches it; it stays null if the object has
			// none.
			get {
				if (cachedCanvasGroup == null) {
					cachedCanvasGroup = gameObject.GetComponent<CanvasGroup>();
				}
				return cachedCanvasGroup;
			}
		}
		//----------------

		public void ShowPanel() {
			gameObject.SetActive(true);
		}

		public void HidePanel() {
			gameObject.SetActive(false);
		}

		public void TitleIn(int no) {
			int displayNo = no;
			if (displayNo > MaxDisplayNum) {
				displayNo = MaxDisplayNum;		// 99以上は無い
			}	else if (displayNo < 1) {
				displayNo = 1;					// 0以下も無い
			}
			SetupNumberSprites(displayNo);

			if (imageRoot != null) {
				// The alpha is restored to 1 because a previous run leaves the panel faded out.
				ResetTitleTextColor();

				imageRoot.localScale = new Vector3(4.0f, 4.0f, 1.0f);
				imageRoot.DOScale(new Vector3(1.0f, 1.0f, 1.0f), TweenDuration).OnComplete(OnScaleInCompleted);	// 急に大きくなる演出
			}
		}

		//-------------------------
		private void OnScaleInCompleted() {
			StartCoroutine(WaitSecondsForFadeOut(DisplaySeconds));
		}
		
		private IEnumerator WaitSecondsForFadeOut(float waitSeconds) {
			yield return new WaitForSeconds(waitSeconds);
			// The alpha is set to 1 again before the fade, so the fade always starts from fully
			// visible.
			ResetTitleTextColor();
			CanvasGroup.DOFade(0.0f, TweenDuration).OnComplete(OnFadeOutCompleted);
		}

		private void OnFadeOutCompleted() {

		}
		//-------------------------

		private void ResetTitleTextColor() {
			if (CanvasGroup != null) {
				CanvasGroup.alpha = 1.0f;
			}
		}

		#region NumberSprites
		private void SetupNumberSprites(int displayNo) {
			// Needs exactly ten sprites, indexed by digit value, or no digit is changed.
			if (displayNo < 0 || displayNo > MaxDisplayNum || numbers.Length != 10) {
				return;
			}

			// For example, 42 gives tens 4 and ones 2, and 7 gives tens 0, whose image is then
			// hidden.
			int high = displayNo / 10;
			SetNum10Sprite(high);
			
			int low = displayNo % 10;
			SetNum1Sprite(low);
			
			// numが1-9のときは1の位のみ有効
			ShowNum1Image();
			if (displayNo < 10) {
				HideNum10Image();
			}	else {
				ShowNum10Image();
			}
		}

		private void SetNum10Sprite(int num) {
			if (num10Image != null) {
				num10Image.sprite = numbers[num];
			} else { 
				Debug.LogWarning("not set");
			}
		}

		private void ShowNum10Image() {
			if (num10Image != null) {
				num10Image.gameObject.SetActive(true);
			} 
		}
		
		private void HideNum10Image() {
			if (num10Image != null) {
				num10Image.gameObject.SetActive(false);
			} 
		}

		private void SetNum1Sprite(int num) {
			if (num1Image != null) {
				num1Image.sprite = numbers[num];
			} else { 
				Debug.LogWarning("not set");
			}
		}
		
		private void ShowNum1Image() {
			if (num1Image != null) {
				num1Image.gameObject.SetActive(true);
			} 
		}
		
		private void HideNum1Image() {
			if (num1Image != null) {
				num1Image.gameObject.SetActive(false);
			} 
		}
		#endregion
	}
}
