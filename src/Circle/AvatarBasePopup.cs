/*
 * Shows and hides a popup panel through its in and out animations, running an optional callback
 * when each animation ends and deactivating the object after closing.
 */
using UnityEngine;

namespace Circle
{
	public class AvatarBasePopup : MenuBase 
	{
		System.Action callbackClose;
		System.Action callbackOpen;

		// 팝업열기
		public void ShowPopup(System.Action callback = null){			
			this.gameObject.SetActive(true);
			callbackOpen = callback;
			PanelIn();
		}

		// 팝업닫기
		public void ClosePopup(System.Action callback = null){
			callbackClose = callback;
			PanelOut(null);
		}

		override protected void OnEndInAnim()
		{
			if(callbackOpen != null){
				callbackOpen();
			}
		}
		override protected void OnEndOutAnim()
		{
			if(callbackClose != null){
				callbackClose();
			}
			// Deactivation comes after the close callback, so that callback runs while the popup
			// is still active.
			this.gameObject.SetActive(false);
		}
	}
}
