/*
 * Shows a single shared notice popup about an incoming social multiplayer invitation and closes it
 * after a timeout or a button press. CanShowNotice decides whether the current scene and state
 * allow the notice, and ShowNotice and the other Show methods start the ShowPopupMain coroutine,
 * which fills in the texts and plays the in-animation through MenuBase. Buttons are disabled when
 * the popup opens and re-enabled by OnEndInAnim; a press or close disables them again until
 * OnEndOutAnim. Update counts curTime down while the popup is open and closes it at zero, and
 * OnEndOutAnim passes the pressed button id to the stored callback.
 */
namespace Circle.Common
{
	using System.Collections;
	using TMPro;
	using UnityEngine;
	using UnityEngine.UI;
	using Data;

	public class DeepLinkNotice : MenuBase
	{
		private	const float			NoticeTime		= 5f;
		private float	curTime;

		//シングルトン
		private static DeepLinkNotice instance;
		/// <summary>
		/// Holds the first instance that ran Awake; any later copy destroys its own GameObject.
		/// </summary>
		public static DeepLinkNotice Instance	{ get { return instance; } }

		private	volatile	bool	isOpen;
		public bool IsOpen { get { return isOpen; } }

		public GameObject windowImage;
		public Button closeIcon;
		public Vector2 closeIconOffset;
		public GameObject blackBG;
		public GameObject popupTitle;
		public GameObject popupText;

		private bool isShowCloseIcon;
		private int pressedButtonId;

		private System.Action<int> onClosePopup;

		private string displayTitle = "SNSマルチプレイのお誘いです!";
		private string displayText = "SNSマルチプレイで遊ぶためには\n「タウン」または「タイトル」まで\n戻ってください。";

		private string displayTutorialTitle = "SNSマルチプレイのお誘いです!";
		private string displayTutorialText = "まだSNSマルチプレイできる状態ではありません。";

		void Awake()
		{
			// Unity's bool conversion treats a destroyed instance as absent, so a new object can
			// take over once the old one is gone.
			if (!instance)
			{
				instance = this;	// シングルトン
			}
			else
			{
				Destroy(gameObject);
				return;
			}
		}

		public void Start()
		{

		}

		/// <summary>
		/// The checks run in order and later ones override earlier ones: a false scenario flag
		/// returns false at once; the listed scenes start as false, but forceNotice or an existing
		/// SubMenu object switch the result back to true; an open web view, or a web view rect in
		/// the Announcement scene, forces false last. Example: in Town with a SubMenu present and
		/// no web view, the result is true.
		/// </summary>
		public bool CanShowNotice()
		{
			bool ret = true;

			if (GameManager.Instance.GameData.progress[Progress.N_Scenario115] == false)
			{
				return false;
			}

			string cur = Application.loadedLevelName;
			if (cur.Equals("Init")
				|| cur.Equals("Title")
				|| cur.Equals("Town")
				|| cur.Equals("Map")
				|| cur.Equals("Dungeon")
				|| cur.Equals("Result")
				|| cur.Equals("Trade")
				|| cur.Equals("Gacha")
				|| cur.Equals("Shop"))
			{
				ret = false;
			}

			if (GameData.forceNotice) ret = true;

			GameObject sub = GameObject.Find ("SubMenu");
			if (sub != null) ret = true;

			if (GameManager.Instance.webViewManager.IsWebView()) ret = false;

			if (cur.Equals("Announcement"))
			{
				GameObject webRect1 = GameObject.Find("WebViewRect1");
				GameObject webRect2 = GameObject.Find("WebViewRect2");
				if(webRect1 != null || webRect2 != null)
				{
					ret = false;
				}
			}

			Debug.LogWarning("CanShowNotice END =" + ret);
			return ret;
		}

		public void ShowNotice(bool isTutorial, System.Action<int> onClosePopup = null)
		{
			// The tutorial variant only swaps the title and text; both paths go through
			// ShowPopupClose.
			if(isTutorial){
				ShowPopupClose(displayTutorialTitle, displayTutorialText, onClosePopup);
			}else{
				ShowPopupClose(displayTitle, displayText, onClosePopup);
			}
		}

		public void ShowPopupClose(string title, string text, System.Action<int> onClosePopup = null)
		{
			// An empty title selects the close-icon-only mode instead of the titled one.
			if (title == string.Empty)
			{
				StartCoroutine(ShowPopupMain(string.Empty, text, PopupMode.CloseIcon, onClosePopup));
			}
			else
			{
				StartCoroutine(ShowPopupMain(title, text, PopupMode.TitleCloseIcon, onClosePopup));
			}
		}

		public void ShowPopupSmall(string text, System.Action<int> onClosePopup = null)
		{
			StartCoroutine(ShowPopupMain(string.Empty, text, PopupMode.SmallCloseIcon, onClosePopup));
		}

		public IEnumerator ShowPopupMain(
				string title,
				string text,
				PopupMode popupMode = PopupMode.CloseIcon,
				System.Action<int> onClosePopup = null,
				string btnText1 = "",
				string btnText2 = "",
				string btnText3 = "",
				bool isShowCloseIcon = false,
				bool isSmall = false)
		{
			// Waits for any MenuBase animation to finish, so a new popup does not start while the
			// panel is still animating in or out.
			while (this.IsAnimation)
			{
				yield return 0;
			}

			// Arms the five-second auto-close timer; Update counts it down only while isOpen is
			// true.
			curTime = NoticeTime;
			this.onClosePopup = onClosePopup;
			this.isShowCloseIcon = false;
			this.pressedButtonId = 0;

			popupTitle.GetComponent<TextMeshProUGUI>().text = title;
			popupText.GetComponent<TextMeshProUGUI>().text = text;
			blackBG.SetActive(true);

			this.isOpen = true;
			this.SetActiveAll(true);
			// Buttons stay disabled until OnEndInAnim, so a press cannot start PanelOut during the
			// in-animation.
			this.SetButtonEnabled(false);

			this.PanelIn();
		}

		protected override void OnEndInAnim()
		{
			base.OnEndInAnim();
			PopupManager.ShowNowLoading(false);

			this.SetButtonEnabled(true);
		}

		public void CloseNotice()
		{
			this.ClosePopup();
		}

		/// <summary>
		/// Does nothing unless the popup is open, and reports button id 0, the same id as the close
		/// icon.
		/// </summary>
		public void ClosePopup()
		{
			if (this.isOpen)
			{
				this.pressedButtonId = 0;
				this.SetButtonEnabled(false);
				this.PanelOut();
			}
		}

		public void SetButtonEnabled(bool enabled)
		{
			this.closeIcon.enabled = enabled;
		}

		public void ShowCloseIcon(Vector2 pos , bool isShow)
		{
			this.closeIcon.gameObject.SetActive(isShow);
			this.closeIcon.gameObject.GetComponent<RectTransform>().anchoredPosition = pos;
		}

		public void OnPushCloseIcon()
		{
			this.PushedButton(0);
		}

		public void OnPushButton1()
		{
			this.PushedButton(1);
		}

		public void OnPushButton2()
		{
			this.PushedButton(2);
		}

		/// <summary>
		/// Id 1 and id 2 come from the two button handlers; id 0 comes from the close icon or the
		/// timeout.
		/// </summary>
		public void PushedButton(int btnId)
		{
			this.pressedButtonId = btnId;
			this.SetButtonEnabled(false);
			this.PanelOut();
		}

		protected override void OnEndOutAnim()
		{
			base.OnEndOutAnim();

			// Clearing curTime stops the timer so Update cannot close again, and the callback runs
			// only after isOpen and the background have been reset.
			this.isOpen = false;
			this.blackBG.SetActive(false);

			this.SetButtonEnabled(true);

			curTime = 0f;

			if (this.onClosePopup != null)
			{
				this.onClosePopup(this.pressedButtonId);
			}
		}

		/// <summary>
		/// Replaces the callback without opening the popup; the next close reports to it.
		/// </summary>
		public void SetCallback(System.Action<int> onClosePopup = null)
		{
			this.onClosePopup = onClosePopup;
		}

		void Update()
		{
			if (isOpen && curTime > 0f)
			{
				curTime -= Time.deltaTime;
				// At 60 frames per second, the five-second timer fires after about 300 frames and
				// closes the popup with button id 0.
				if (curTime <= 0f)
				{
					CloseNotice();	
				}
			}
		}
	}
}
