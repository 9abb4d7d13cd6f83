/*
 * Opens and closes a popup through MenuBase's panel animations, and runs the caller's callback
 * once each animation has ended.
 */
namespace Circle
{
	/// <summary>
	/// ユニット画面のポップアップ。開閉の演出が終わってからコールバックを呼ぶ
	/// </summary>
	public class UnitBasePopup : MenuBase
	{
		System.Action callbackClose;
		System.Action callbackOpen;

		public void ShowPopup(System.Action callback = null)
		{
			this.gameObject.SetActive(true);
			callbackOpen = callback;
			PanelIn();
		}

		public void ClosePopup(System.Action callback = null)
		{
			callbackClose = callback;
			PanelOut(null);
		}

		override protected void OnEndInAnim()
		{
			base.OnEndInAnim();
			if (callbackOpen != null)
				callbackOpen();
		}

		override protected void OnEndOutAnim()
		{
			base.OnEndOutAnim();
			// The close callback runs before the popup is deactivated, so it still sees the popup
			// as active. Each call stores its own argument, so a call without a callback drops the
			// previous one.
			if (callbackClose != null)
				callbackClose();
			this.gameObject.SetActive(false);
		}
	}
}
