/*
 * Slides a UI frame vertically with DOTween: in from one screen-height above its resting anchored
 * position, and out to one screen-height below it. Awake records the resting position.
 * StartFrameIn snaps back to that position and tweens from the raised offset down to it, while
 * StartFrameOut tweens from wherever the frame is down to the lowered offset. Each start kills any
 * running tween and replaces the stored completion callback, which fires once when the tween
 * finishes and is then cleared. Screen height is measured in the parent's local units by
 * converting the screen corners through the canvas camera.
 */
using UnityEngine;

using DG.Tweening;



namespace Circle
{
	/// <summary>
	/// 各種ブースターチケット選択ポップアップの外枠を開け閉めするコンポーネント
	/// </summary>
	public class BoostTicketSelectPopupFrameInOut : MonoBehaviour {
		// =====================================
		// インナー値
		// =====================================
		private Tweener tweener = null;
		/// <summary>
		/// Only the latest callback is kept. A start call overwrites it, and a killed tween does
		/// not run OnComplete, so the earlier callback is dropped.
		/// </summary>
		private System.Action actionCompleted = null;		// 外枠開け閉め完了時コールバック用
		
		private RectTransform cachedRectTransform = null;
		private Rect localRect = new Rect(0, 0, Screen.width, Screen.height);

		// 初期座標
		private Vector2 initialPos = Vector2.zero;

		/// <summary>
		/// Looks the component up on first read and reuses the cached reference afterwards.
		/// </summary>
		public RectTransform RectTransform {
			get {
				if (cachedRectTransform == null) {
					cachedRectTransform = GetComponent<RectTransform>();
					return cachedRectTransform;
				} else {
					return cachedRectTransform;
				}
			}
		}

		/// <summary>
		/// 画面上方から初期座標へ向かって登場させる(DOTween)
		/// </summary>
		/// <param name="onCompleted"></param>
		/// <param name="duration"></param>
		public void StartFrameIn(System.Action onCompleted, float duration) {
			// 初期座標に戻す
			RectTransform.anchoredPosition = initialPos;
			// The position is reset first because From() treats the current position as the
			// tween's end point, so the slide lands on initialPos even after an interrupted slide
			// out.
			KillCurrentTweener();

			actionCompleted = onCompleted;
			MakeFrameInTweener(duration);
		}

		/// <summary>
		/// 初期座標から下に向かって退場させる(DOTween)
		/// </summary>
		/// <param name="onCompleted"></param>
		/// <param name="duration"></param>
		public void StartFrameOut(System.Action onCompleted, float duration) {
			KillCurrentTweener();

			actionCompleted = onCompleted;
			MakeFrameOutTweener(duration);
		}

		// 実行中のTweenerを停止
		private void KillCurrentTweener() {
			if (tweener != null && tweener.IsActive()) {
				tweener.Kill();
			}
		}

		private void MakeFrameInTweener(float duration) {
			Rect localScreenRect = CalcLocalScreenWidth();
			Vector2 startPoint = initialPos;
			// For example, initialPos (0,0) with a local height of 1920 gives (0,1920); From()
			// jumps the frame there and eases it back to (0,0).
			startPoint.y += localScreenRect.height;

			tweener = RectTransform.DOAnchorPos(startPoint, duration)
				.From() 
				.SetEase(Ease.OutCubic)
				.OnComplete(OnFrameInOutCompleted);
		}
		
		private void MakeFrameOutTweener(float duration) {
			Rect localScreenRect = CalcLocalScreenWidth();
			Vector2 startPoint = initialPos;
			// This tween starts from the current position, which is not reset, and ends below the
			// resting point, for example at (0,-1920).
			startPoint.y -= localScreenRect.height;

			tweener = RectTransform.DOAnchorPos(startPoint, duration)
				.SetEase(Ease.OutCubic)
				.OnComplete(OnFrameInOutCompleted);
		}
		
		private void OnFrameInOutCompleted() {
			if (actionCompleted != null) {
				actionCompleted();
				// Cleared after the call so a later completion with no new callback does nothing.
				actionCompleted = null;
			}
		}

		// ローカル座標での画面サイズを取得
		private Rect CalcLocalScreenWidth() { 
			// The search starts at the parent, so the converted points are in the space the
			// frame's anchoredPosition is measured in.
			RectTransform rectTransform = transform.parent.GetComponentInParent<RectTransform>();
			Canvas canvas = GetComponentInParent<Canvas>();
			// Overlay canvases need a null camera for screen-to-local conversion; other modes use
			// the canvas's world camera.
			Camera cameraAttached = canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera;

			Vector2 startPos = new Vector2(0, 0);
			Vector2 endPos = new Vector2(Screen.width, Screen.height);
			Vector2 localStartPos = Vector2.zero;
			Vector2 localEndPos = Vector2.zero;

			RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, startPos, cameraAttached, out localStartPos);
			RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, endPos, cameraAttached, out localEndPos);

			// The size is the local distance between the bottom-left and top-right screen corners;
			// the slides use only its height.
			return new Rect(localStartPos.x, localStartPos.y, localEndPos.x - localStartPos.x, localEndPos.y - localStartPos.y);
		}

		// Init
		private void Awake() {
			initialPos = RectTransform.anchoredPosition;
		}
	}
}
