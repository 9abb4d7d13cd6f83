/*
 * Detects social multiplayer invitations received by deep link and, once StartPolling enables it,
 * walks them through a per-frame state machine. The static helpers read scheme values on GameData:
 * a new-scheme flag marks an incoming invite, and a positive user id together with a positive pass
 * marks a pending one. Update moves from Polling through Incoming and Pending to Confirm, where a
 * yes/no popup is shown. OnCompletedConfirmPopup then calls the supplied navigation action, shows
 * a warning, or discards the scheme and resumes polling. Invitations that carry the player's own
 * user id, or that arrive while the player is marked as new, are discarded without a popup.
 */
namespace Circle
{
	using System;
	using UnityEngine;
	using Common;
	using Data;
	using LH.DeepLink;

	public class DeepLinkPopupHelper : MonoBehaviour
	{
		private const int ButtonYes = 1;

		private LoopState state;
		private Func<bool> queryPopupOpen;
		private Action actionGotoSnsMultiplay;

		private bool isNewUser;

		private bool isPollingEnable;

		public static void ClearAllScheme()
		{
			GameManager.Instance.ClearAllScheme();
			DeepLinkManager.ResetUrl();
		}

		public static bool IsIncomingInvitedSnsMultiplay()
		{
			return GameData.isNewSchemeGet;
		}

		public static bool IsPendingInvitedSnsMultiplay()
		{
			return GameData.schemeUserId > 0
					&& GameData.schemePass > 0;
		}

		public static bool IsDeepLinkPopupOpen()
		{
			return DeepLinkPopupManager.Instance.IsOpen;
		}

		/// <summary>
		/// An already pending scheme is checked first and discarded if it is the player's own. Only
		/// after that is a new scheme re-read and put through the same check. Returns true only for
		/// a pending invite from another user.
		/// </summary>
		public static bool CheckInvitedSnsMultiplay()
		{
			if (IsPendingInvitedSnsMultiplay())
			{
				if (!IsOwnSnsMultiplay())
				{
					return true;
				}
				GameManager.Instance.ClearCurrentScheme();
			}

			if (!IsIncomingInvitedSnsMultiplay())
			{
				return false;
			}

			GameManager.Instance.RegetScheme();
			if (IsPendingInvitedSnsMultiplay())
			{
				if (!IsOwnSnsMultiplay())
				{
					return true;
				}
				GameManager.Instance.ClearCurrentScheme();
			}

			return false;
		}

		public static void OpenDeepLinkConfirmPopup(System.Action<bool> actionCompleted)
		{
			DeepLinkPopupManager.Instance.ShowPopupYesNo(result =>
			{
				bool ret = false;
				// Any result other than 1 counts as a refusal, which drops every stored scheme
				// before false is reported.
				if (result == ButtonYes)
				{
					ret = true;
				}
				else
				{
					ClearAllScheme();
				}

				if (actionCompleted!=null)
				{
					actionCompleted(ret);
				}
			});
		}

		public static bool IsOwnSnsMultiplay()
		{
			int myUserId;
			// An empty or non-numeric own id returns false, so the invite is treated as coming
			// from someone else. Example: trnUserId "123" with schemeUserId 123 gives true.
			if (string.IsNullOrEmpty(GameManager.Instance.GameData.trnUserId) || !int.TryParse(GameManager.Instance.GameData.trnUserId, out myUserId))
			{
				return false;
			}

			return GameData.schemeUserId == myUserId;
		}


		/// <summary>
		/// Resets the machine to Polling, so calling this again restarts detection even after
		/// StopPolling.
		/// </summary>
		public void StartPolling(Func<bool> queryPopupOpen, Action actionGotoSnsMultiplay, bool isNewUser = false)
		{
			this.queryPopupOpen = queryPopupOpen;
			this.actionGotoSnsMultiplay = actionGotoSnsMultiplay;

			this.isNewUser = isNewUser;

			state = LoopState.Polling;
			isPollingEnable = true;
		}

		/// <summary>
		/// This only stops Update from running; the state is kept, but StartPolling overwrites it
		/// with Polling.
		/// </summary>
		public void StopPolling()
		{
			isPollingEnable = false;
		}

		public bool IsProcessRunning()
		{
			return false;
		}

		private bool CanIPlaySnsMultiplay()
		{
			if (isNewUser)
			{
				return false;
			}
			// Playing also needs the town unlock progress flag, in addition to the player not
			// being new.
			if (!GameManager.Instance.GameData.progress[Progress.N_TownUnlock])
			{
				return false;
			}
			return true;
		}

		private bool CanIOpenConfirmPopup()
		{
			//すでに何かのポップアップが開いている
			if (PopupManager.Instance.IsOpen)
			{
				return false;
			}

			// Opening needs both no PopupManager popup open and the caller's delegate answering
			// true; a null delegate keeps the popup closed.
			if (queryPopupOpen!=null && queryPopupOpen())
			{
				return true;
			}
			return false;
		}

		private void OnCompletedConfirmPopup(int result)
		{
			if (result == ButtonYes)
			{
				// Accepting while unable to play drops the scheme and sets Warning, which Update
				// shows on its next pass.
				if (CanIPlaySnsMultiplay())
				{
					actionGotoSnsMultiplay();
					StopPolling();
					state = LoopState.None;
					return;
				}
				ClearAllScheme();
				state = LoopState.Warning;
			}
			else
			{
				ClearAllScheme();
				state = LoopState.Polling;
			}
		}

		private void ApplyGotoSnsMultiplay()
		{
			if (actionGotoSnsMultiplay!=null)
			{
				actionGotoSnsMultiplay();
			}
		}
		private const string	WaringTitle	= "SNSマルチプレイはまだできません";
		private const string	WarnngMessage	= "条件を満たしていないためSNSを利用した\nマルチプレイにまだ参加できません。\nもう少しゲームを進めてからお試し下さい。";

		void Awake()
		{
			state = LoopState.None;
		}

		void Update()
		{
			if (!isPollingEnable)
			{
				return;
			}

			bool isContinue = false;
			// isContinue lets several transitions happen in one frame, for example Polling to
			// Pending to Confirm when a popup can open at once.
			do
			{
				isContinue = false;
				switch (state)
				{
					case LoopState.None:
						break;
					case LoopState.Polling:
						if (IsPendingInvitedSnsMultiplay())
						{
							state = LoopState.Pending;
							isContinue = true;
						}else if (IsIncomingInvitedSnsMultiplay())
						{
							state = LoopState.Incoming;
							isContinue = true;
						}
						break;
					// ClearNewScheme runs after the re-read so the same new-scheme flag does not
					// send the machine back to Incoming.
					case LoopState.Incoming:
						if (IsIncomingInvitedSnsMultiplay())
						{
							//scheme情報を再取得
							GameManager.Instance.RegetScheme();
							if (IsPendingInvitedSnsMultiplay())
							{
								isContinue = true;
								state = LoopState.Pending;
							}
							else
							{
								state = LoopState.Polling;
							}
							//新規スキームを消す
							GameManager.Instance.ClearNewScheme();
						}
						else
						{
							state = LoopState.Polling;
						}
						break;
					case LoopState.Pending:
						if (isNewUser || IsOwnSnsMultiplay())
						{
							Debug.Log("ignore newbie or self SNSMultiplay");
							//新規ユーザもしくは自分のSNSマルチの場合は破棄(ポップアップは出さない)
							ClearAllScheme();
							state = LoopState.Polling;
						}
						else if (CanIOpenConfirmPopup())
						{
							state = LoopState.Confirm;
							DeepLinkPopupManager.Instance.ShowPopupYesNo(OnCompletedConfirmPopup);
						}
						break;
					case LoopState.Warning:
						DeepLinkPopupManager.Instance.ShowPopupYes(WaringTitle,WarnngMessage);
						state = LoopState.Polling;
						break;
				}
			} while (isContinue);
		}

		private enum LoopState
		{
			None,
			Polling,
			Incoming,
			Pending,
			Confirm,
			Warning
		}

	}
}
