/*
 * Shows and hides the avatar detail popup, storing the caller's callback on each call and running
 * it from the matching in- or out-animation end override.
 */
using DG.Tweening;
using System;

namespace Circle
{
    public class TownAvatarDetailBasePopUp : MenuBase
    {
        private Action callbackClose;
        private Action callbackOpen;

		/// <summary>
		/// アバター詳細の表示
		/// </summary>
		public void ShowPopup(Action callback = null)
		{
			this.gameObject.SetActive(true);
			this.callbackOpen = callback;
			PanelIn();
		}

		/// <summary>
		/// アバター詳細の非表示
		/// </summary>
		public void ClosePopup(Action callback = null)
		{
			this.callbackClose = callback;
			PanelOut(null);
		}

		protected override void OnEndInAnim()
		{
			if (callbackOpen != null)
			{
				callbackOpen();
			}
		}

		protected override void OnEndOutAnim()
		{
			if (callbackClose != null)
			{
				callbackClose();
			}
			// The popup is deactivated only after the close callback runs, so that callback still
			// sees an active object.
			this.gameObject.SetActive(false);
		}
	}
}
