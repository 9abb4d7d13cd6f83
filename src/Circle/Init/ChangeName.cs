/*
 * Runs a scene that either renames the player or re-edits the avatar, and Start picks which one
 * from GameManager's IsChangeAvatar flag. Each step opens a panel and hands it one of this class's
 * callbacks. On cancel the callback goes back to an earlier panel, and on success it opens the
 * next, until a server request is sent. The rename flow keeps the chosen name in userName between
 * panels. The avatar flow first snapshots the current avatar into preAvatar and preAvatarParts so
 * a cancel or server error can restore it, and each path ends by loading the Status scene.
 */
using UnityEngine;
using System;
using Circle.Common.SCWeb;
using Circle.Data;
using Circle.Common;
using SCError = Circle.Common.SCWeb.NetworkSCWebError;
using CompletedSCWebDelegate = Circle.Common.SCWeb.NetworkSCWebManager.CompletedSCWebDelegate;

namespace Circle.Init
{
	public class ChangeName : MonoBehaviour
	{
		public InputUserName inputUserName;
		public InputUserNameConfirm inputUserNameConfirm;
		public CantChangeUserName cantChangeUserName;
		
		public InputChangeAvatarNow inputChangeAvatarNow;
		public InputChangeAvatarGender inputAvatarGender;
		public InputRechangeAvatarGender inputRechangeGender;
		public InputRechangeAvatarGender inputChangedGender;
		public InputChangeAvatarFaceSkin inputAvatarFaceSkin;
		public InputChangeAvatarFaceEye inputAvatarFaceEye;
		public InputChangeAvatarHair inputAvatarHair;
		public InputChangeAvatarConfirm inputInitConfirm;
		
		/// <summary>
		/// Keeps the typed name between the input and confirm panels, so a rejected confirm can
		/// reopen input with it and the request can send it.
		/// </summary>
		private string userName;
		/// <summary>
		/// Snapshot taken in DoChangeAvatar, restored into GameData on face-skin cancel or a server
		/// error, and compared by gender in OnEndInitConfirm.
		/// </summary>
		private AvatarData preAvatar;
		private AvatarParts preAvatarParts;

		public void Awake()
		{
		}
		
		public void Start()
		{
			if (GameManager.Instance.IsChangeAvatar) {
				DoChangeAvatar();
			} else {
				DoChangeName(GameManager.Instance.GameData.playerName);
			}
		}
		
		public void DoChangeName(string userName)
		{
			Debug.Log("名前が変更できる時間=" + UnixTimeToDateTime(GameManager.Instance.GameData.limitChangeNameUnixtime)
				+ ",unixtime=" + GameManager.Instance.GameData.limitChangeNameUnixtime);
			Debug.Log("現在の時間=" + UnixTimeToDateTime(GameData.GetUnixtimeNow()));
			// Renaming is blocked while the limit is still in the future: with a limit of 1000 and
			// a current time of 900 the caution panel shows and leads back to Status, and a limit
			// equal to the current time allows renaming.
			if (GameManager.Instance.GameData.limitChangeNameUnixtime > GameData.GetUnixtimeNow()) {				
				cantChangeUserName.DoCaution(BackToStatus);
				return;
			}
		
			inputUserName.SetFieldName(userName);
			// The ChangeName back mode is pushed before the input panel opens, and
			// OnEndInputNameDoIt clears the stack once the confirm panel finishes.
			BackButtonManager.Push(BackButtonManager.BackMode.ChangeName);			
			inputUserName.DoInputName(OnEndInputNameConfirm);
		}
		
		public void OnEndInputNameConfirm(string userName)
		{
			// An empty name from the input panel counts as a cancel, so the back-button stack is
			// cleared and the scene leaves for Status.
			if (userName == string.Empty)
			{
				BackButtonManager.Clear();
				BackToStatus();
				return;
			}
			
			this.userName = userName;
			BackButtonManager.Push(BackButtonManager.BackMode.ChangeNameConfirm);
			inputUserNameConfirm.DoInputNameConfirm(userName, OnEndInputNameDoIt);
		}
		
		public void OnEndInputNameDoIt(bool isSuccess)
		{
			// Clearing first gives both branches an empty stack; a rejected confirm calls
			// DoChangeName again, which repeats the time-limit check and prefills the field with
			// the stored name.
			BackButtonManager.Clear();
			
			if (!isSuccess) {
				DoChangeName(userName);
			} else {
				// 変更リクエスト
				PopupManager.ShowNowLoading(true);
		        NetworkSCWebManager.Instance.ChangeName(userName,
		            delegate(NwSCWebRequestBase req)
		            {
						// playerName is only updated after NoError; on an error the loading
						// indicator stays up until the popup is dismissed, then Status loads with
						// the old name kept.
						if (req.ErrorCode == SCError.NoError)
						{
							PopupManager.ShowNowLoading(false);
							GameManager.Instance.GameData.playerName = userName;
							BackToStatus();
						}
						else
						{
							PopupManager.Instance.ShowPopupYes (
								"エラー:" + req.ErrorCode,
								req.ErrorMessage,
								delegate(int num)
								{
									PopupManager.ShowNowLoading(false);
							        BackToStatus();
								}
							);
						}
		            });
			}
		}
		
		public void DoChangeAvatar()
		{
			// Values are copied into new objects because later steps write straight into
			// GameData's avatarData and parts.
			preAvatar = new AvatarData();
			CopyAvatarData(GameManager.Instance.GameData.avatarData, preAvatar);
			preAvatarParts = new AvatarParts();
			CopyAvatarParts(GameManager.Instance.GameData.myAvatarData.parts, preAvatarParts);
			
			InputStartYesNo(true);
			// The same four SetCurrentParts calls follow every place this class rewrites the
			// avatar data.
			inputInitConfirm.SetCurrentParts();
			inputAvatarFaceSkin.SetCurrentParts();
			inputAvatarFaceEye.SetCurrentParts();
			inputAvatarHair.SetCurrentParts();
		}
		
		public void InputStartYesNo(bool dummy = true)
		{
			inputChangeAvatarNow.DoInputAvatarNow(OnEndInputStart);
		}
		
		/// <summary>
		/// The start panel's result picks the branch: 0 leaves for Status, 1 opens the
		/// gender-change panel, 2 keeps the gender, and any other value does nothing.
		/// </summary>
		public void OnEndInputStart(int isSuccess)
		{
			if (isSuccess == 0) {
				BackToStatus();
				return;
			}
			if (isSuccess == 1) {
				inputRechangeGender.DoInputRechangeGender(OnEndInputGender);
				return;
			}
			if (isSuccess == 2) {
				// For 2, the confirm panel's avatarParam is seeded from the current avatarData
				// with every material id zero; both the eye and pupil base types take faceParts.
				var tempData = GameManager.Instance.GameData.avatarData;
				var info = inputInitConfirm.avatarParam;
				info.GenderId = tempData.gender;
				info.HeadBaseType = tempData.faceType;
				info.HairBaseType = tempData.hairType;
				info.EyeBaseType = tempData.faceParts;
				info.PupilBaseType = tempData.faceParts;
				info.PupilColorType = tempData.eyeColor;
				info.BodyColorType = tempData.skinColor;
				info.HairColorType = tempData.hairColor;
				info.HeadMaterialId = 0;
				info.InnerMaterialId = 0;
				info.OuterMaterialId = 0;
				info.BottomMaterialId = 0;
			    info.FootMaterialId = 0;
			    info.HeadAcceMaterialId = 0;
			    info.FaceAcceMaterialId = 0;
			    info.BodyAcceMaterialId = 0;
			    info.HandAcceMaterialId = 0;
			    info.BackAcceMaterialId = 0;

				inputAvatarFaceSkin.DoInputAvatarFaceSkin(OnEndInputFaceSkin);
			}
		}
		
		public void InputGender(bool dummy = true)
		{
			inputAvatarGender.DoInputAvatarGender(OnEndInputGender);
		}
		
		public void OnEndInputGender(int isSuccess)
		{
			if (isSuccess == 0)
			{
				InputStartYesNo(true);
				return;
			}
			if (isSuccess == 1) {
				// Gender toggles: a stored 2 becomes 1, and any other value becomes 2. Every part
				// in both models is then reset to 1, so the new gender starts from defaults while
				// the snapshot keeps the old values.
				int gender = (GameManager.Instance.GameData.avatarData.gender != 2) ? 2 : 1;
				var parts = GameManager.Instance.GameData.myAvatarData.parts;
				parts.gender = gender;
				parts.faceType = 1;
				parts.faceParts = 1;
				parts.skinColor = 1;
				parts.eyeColor = 1;
				parts.hairType = 1;
				parts.hairColor = 1;
				parts.headStyle = 1;
				parts.innerStyle = 1;
				parts.outerStyle = 1;
				parts.bottomsStyle = 1;
				parts.shoesStyle = 1;
				parts.headAccessory = 1;
				parts.faceAccessory = 1;
				parts.bodyAccessory = 1;
				parts.handAccessory = 1;
				parts.backAccessory = 1;
				var data = GameManager.Instance.GameData.avatarData;
				data.gender = gender;
				data.faceType = 1;
				data.faceParts = 1;
				data.skinColor = 1;
				data.eyeColor = 1;
				data.hairType = 1;
				data.hairColor = 1;
				// Only the gender and the inner and bottom material ids are set on avatarParam
				// here; its other values stay as they were.
				inputInitConfirm.avatarParam.GenderId = gender;
				inputInitConfirm.avatarParam.InnerMaterialId = 0;
				inputInitConfirm.avatarParam.BottomMaterialId = 0;

				inputInitConfirm.SetCurrentParts();
				inputAvatarFaceSkin.SetCurrentParts();
				inputAvatarFaceEye.SetCurrentParts();
				inputAvatarHair.SetCurrentParts();
				
				inputAvatarFaceSkin.DoInputAvatarFaceSkin(OnEndInputFaceSkin);
				return;
			}
			// Result 2 goes to face skin with the current data and resets nothing.
			if (isSuccess == 2)
			{
				inputAvatarFaceSkin.DoInputAvatarFaceSkin(OnEndInputFaceSkin);
			}
		}
		
		public void InputFaceSkin(bool dummy = true)
		{
			inputAvatarFaceSkin.DoInputAvatarFaceSkin(OnEndInputFaceSkin);
		}

		public void OnEndChangedGender(int isSuccess)
		{
			inputAvatarFaceSkin.DoInputAvatarFaceSkin(OnEndInputFaceSkin);
		}

		public void OnEndInputFaceSkin(bool isSuccess)
		{
			// Cancelling face skin is the only step that rolls back: both models are restored from
			// the snapshot, so an earlier gender reset is undone before the start panel reopens.
			if (!isSuccess) {
				CopyAvatarData(preAvatar, GameManager.Instance.GameData.avatarData);
				CopyAvatarParts(preAvatarParts, GameManager.Instance.GameData.myAvatarData.parts);
				InputStartYesNo(true);
				inputInitConfirm.SetCurrentParts();
				inputAvatarFaceSkin.SetCurrentParts();
				inputAvatarFaceEye.SetCurrentParts();
				inputAvatarHair.SetCurrentParts();
				return;
			}
			inputAvatarFaceEye.DoInputAvatarFaceEye(OnEndInputFaceEye);
		}
		
		public void OnEndInputFaceEye(bool isSuccess)
		{
			// Cancelling the eye step goes back to face skin without restoring anything.
			if (!isSuccess)
			{
				InputFaceSkin(true);
				return;
			}
			inputAvatarHair.DoInputAvatarHair(OnEndInputHair);
		}
		
		public void OnEndInputHair(bool isSuccess)
		{
			if (!isSuccess)
			{
				// Cancelling hair reuses OnEndInputFaceSkin(true), which reopens the eye panel
				// instead of rolling back.
				OnEndInputFaceSkin(true);
				return;
			}
			// The confirm panel gets three callbacks, and the second and third both lead back to
			// the gender panel.
			inputInitConfirm.DoInitConfirm(OnEndInitConfirm, InputGender, OnChangeInitAvatar);
		}
		
		public void OnEndInputStyle(bool isSuccess)
		{
			if (!isSuccess)
			{
				InputGender(true);
				return;
			}
			inputInitConfirm.DoInitConfirm(OnEndInitConfirm, InputGender, OnChangeInitAvatar);
		}
		
		public void OnChangeInitAvatar(bool isSuccess)
		{
			inputAvatarGender.DoInputAvatarGender(OnEndInputGender);
		}
		
		public void OnEndInitConfirm(bool isSuccess)
		{
			Debug.Log("OnEndInitConfirm isSuccess=" + isSuccess);
			if (!isSuccess) {
				// Cancelling at the confirm step reopens the hair panel by way of
				// OnEndInputFaceEye(true).
				OnEndInputFaceEye(true);
				return;
			}
			Debug.Log("再登録");
			PopupManager.ShowNowLoading(true);
			// The callback below reads param once the reply arrives, so it writes back the values
			// the confirm panel held when the request was sent.
			var param = inputInitConfirm.avatarParam;
			// Runs once the server replies. On success it copies the confirmed values into both local
			// models, then refetches the avatar before leaving for Status.
			CompletedSCWebDelegate callback = delegate(NwSCWebRequestBase req)
	        {
				PopupManager.ShowNowLoading(false);
				// エラーの時は変更前のデータに戻し、エラーを表示して Status に戻る
				if (req.ErrorCode != SCError.NoError)
				{
					CopyAvatarData(preAvatar, GameManager.Instance.GameData.avatarData);
					CopyAvatarParts(preAvatarParts, GameManager.Instance.GameData.myAvatarData.parts);
					PopupManager.Instance.ShowPopupYes("エラー:" + req.ErrorCode, req.ErrorMessage, delegate(int num) { BackToStatus(); });
					return;
				}
				// 現在のアバター情報更新
				// AvatarParts
				var parts = GameManager.Instance.GameData.myAvatarData.parts;
				parts.gender = param.GenderId;
				parts.faceType = param.HeadBaseType;
				parts.faceParts = param.EyeBaseType;
				parts.skinColor = param.BodyColorType;
				parts.eyeColor = param.PupilColorType;
				parts.hairType = param.HairBaseType;
				parts.hairColor = param.HairColorType;							
				// AvatarData
				var avatar = GameManager.Instance.GameData.avatarData;
				avatar.gender = param.GenderId;
				avatar.faceType = param.HeadBaseType;
				avatar.faceParts = param.EyeBaseType;
				avatar.skinColor = param.BodyColorType;
				avatar.eyeColor = param.PupilColorType;
				avatar.hairType = param.HairBaseType;
				avatar.hairColor = param.HairColorType;							

				// The AvatarGet result is not checked, and Status loads after it replies either
				// way.
				NetworkSCWebManager.Instance.AvatarGet(
					delegate(NwSCWebRequestBase req2)
		            {
						BackToStatus();
						return;
					}
				);
	            return;
	        };

			// If the gender matches the snapshot, ChangeAvatar is sent only when CheckChangeParts
			// finds a difference; otherwise a popup says no ticket was used and nothing is sent. A
			// different gender, which only the gender-reset branch produces, always sends
			// ChangeGender.
			if (GameManager.Instance.GameData.avatarData.gender == preAvatar.gender) {
				if (CheckChangeParts(param)) {
					NetworkSCWebManager.Instance.ChangeAvatar(
						param.GenderId,
						param.HeadBaseType,
						param.EyeBaseType,
						param.BodyColorType,
						param.PupilColorType,
						param.HairBaseType,
						param.HairColorType,
						1,		// changeType != ticket を消費する
						callback);
				} else {
					PopupManager.ShowNowLoading(false);
					PopupManager.Instance.ShowPopupYes (
						string.Empty,
						"アバターの変更が無かった為、\nチケットを消費しませんでした。",
						delegate(int num)
						{
							BackToStatus();
							return;
						}
					);
				}
			} else {
				NetworkSCWebManager.Instance.ChangeGender(
					param.GenderId,
					param.HeadBaseType,
					param.EyeBaseType,
					param.BodyColorType,
					param.PupilColorType,
					param.HairBaseType,
					param.HairColorType,
					callback);
			}
		}
		
		public void BackToStatus()
		{
			UnityEngine.SceneManagement.SceneManager.LoadScene("Status");
		}

	    /// <summary>
	    /// Converts server Unix seconds to local time after subtracting ServerTimeOffset. For
	    /// example, 60 seconds with an offset of 10 gives 00:00:50 UTC on 1970-01-01, which is then
	    /// shifted to the local zone; DoChangeName uses it only for logging.
	    /// </summary>
	    public DateTime UnixTimeToDateTime(double unixTime)
	    {
	        DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
	        dt = dt.AddSeconds(unixTime);
			dt -= TimeSpan.FromSeconds(GameData.ServerTimeOffset);  // s -> c
	        dt = dt.ToLocalTime();
	        return dt;
	    }
		
		/// <summary>
		/// Copies the seven appearance fields from origin into copy.
		/// </summary>
		private void CopyAvatarData(AvatarData origin, AvatarData copy)
		{
			copy.gender			= origin.gender;
			copy.faceType		= origin.faceType;
			copy.faceParts		= origin.faceParts;
			copy.skinColor		= origin.skinColor;
			copy.eyeColor		= origin.eyeColor;
			copy.hairType		= origin.hairType;
			copy.hairColor   	= origin.hairColor;
		}
		
		/// <summary>
		/// Copies all seventeen fields, including styles and accessories, which CopyAvatarData does
		/// not cover.
		/// </summary>
		private void CopyAvatarParts(AvatarParts origin, AvatarParts copy)
		{
			copy.gender			= origin.gender;
			copy.faceType		= origin.faceType;
			copy.faceParts		= origin.faceParts;
			copy.skinColor		= origin.skinColor;
			copy.eyeColor		= origin.eyeColor;
			copy.hairType		= origin.hairType;
			copy.hairColor   	= origin.hairColor;
			copy.headStyle		= origin.headStyle;
			copy.innerStyle		= origin.innerStyle;
			copy.outerStyle		= origin.outerStyle;
			copy.bottomsStyle	= origin.bottomsStyle;
			copy.shoesStyle		= origin.shoesStyle;
			copy.headAccessory	= origin.headAccessory;
			copy.faceAccessory	= origin.faceAccessory;
			copy.bodyAccessory	= origin.bodyAccessory;
			copy.handAccessory	= origin.handAccessory;
			copy.backAccessory	= origin.backAccessory;
		}
		
		/// <summary>
		/// Returns true at the first of the six appearance fields where the saved parts differ from
		/// the confirmed params. Gender is not compared, because the only caller reaches this with
		/// the gender unchanged.
		/// </summary>
		private bool CheckChangeParts(AvatarParamInfo info)
		{
			AvatarParts parts = GameManager.Instance.GameData.myAvatarData.parts;
			if (parts.faceType != info.HeadBaseType) {
				return true;
			}
			if (parts.faceParts != info.EyeBaseType) {
				return true;
			}
			if (parts.skinColor != info.BodyColorType) {
				return true;
			}
			if (parts.eyeColor != info.PupilColorType) {
				return true;
			}
			if (parts.hairType != info.HairBaseType) {
				return true;
			}
			if (parts.hairColor != info.HairColorType) {
				return true;
			}
			return false;
		}
	}
}
