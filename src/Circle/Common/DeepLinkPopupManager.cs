/*
 * Starts polling on the same object's DeepLinkPopupHelper with a query and an acceptance handler.
 * The query allows the confirmation only in the Town and Title scenes, and elsewhere raises a
 * one-time notice. Acceptance requests the host's Photon access point. IsOpen is true from when a
 * dialog is shown until its close callback runs.
 */
using System;
using UnityEngine;
using Circle.Common.SCWeb;
using Circle.Data;

namespace Circle.Common
{
	/// <summary>
	/// SNSマルチプレイのお誘い（ディープリンク）のポップアップ。確認は PopupManager のダイアログで出し、閉じるまで IsOpen。
	/// 同じオブジェクトの DeepLinkPopupHelper でお誘いを待ち、町とタイトルでは確認を、ほかの画面では出せるところでお知らせ (DeepLinkNotice) を出す
	/// </summary>
	public class DeepLinkPopupManager : SingletonMonoBehaviour<DeepLinkPopupManager>
	{
		private const string InviteTitle = "SNSマルチプレイのお誘いです!";
		private const string InviteText = "SNSマルチプレイに参加しますか？";

		public bool IsOpen { get; private set; }

		// お知らせを出したお誘いのパス
		private int noticedPass;

		void Start()
		{
			GetComponent<DeepLinkPopupHelper>().StartPolling(QueryPopupOpen, GotoSnsMultiplay);
		}

		private bool QueryPopupOpen()
		{
			string scene = Application.loadedLevelName;
			if (scene == "Town" || scene == "Title")
			{
				return true;
			}
			// Outside Town and Title this always returns false. The pass is recorded before the
			// notice shows, and the argument is true while the town unlock progress flag is unset.
			if (noticedPass != GameData.schemePass && DeepLinkNotice.Instance.CanShowNotice())
			{
				noticedPass = GameData.schemePass;
				DeepLinkNotice.Instance.ShowNotice(!GameManager.Instance.GameData.progress[Progress.N_TownUnlock]);
			}
			return false;
		}

		// お誘いを受けた: 招待主の Photon の接続先を取る（部屋に入るのはマルチプレイ側）
		private void GotoSnsMultiplay()
		{
			// The callback only logs the host user id and GameData.photonAccessPoint.
			NetworkSCWebManager.Instance.PhotonGet(GameData.schemeUserId, request => Debug.Log("SNSマルチプレイ: 招待主 " + GameData.schemeUserId + " の接続先 " + GameData.photonAccessPoint));
		}

		public void ShowPopupYesNo(Action<int> onClosePopup)
		{
			IsOpen = true;
			// IsOpen is cleared before onClosePopup runs, so the callback already sees the dialog
			// as closed.
			PopupManager.Instance.ShowPopupYesNo(InviteTitle, InviteText, button => { IsOpen = false; onClosePopup(button); });
		}

		public void ShowPopupYes(string title, string text)
		{
			IsOpen = true;
			// The pressed button is ignored; closing only clears IsOpen.
			PopupManager.Instance.ShowPopupYes(title, text, button => IsOpen = false);
		}
	}
}
