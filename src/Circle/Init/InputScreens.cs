/*
 * Modal input screens built on MenuBase. Open shows a message and slides the panel in, and a
 * button calls Close with a value. Only when the out-animation ends does OnEndOutAnim pass that
 * value to the stored callback. Subclasses fix the result type: a string for the name, a bool for
 * yes/no and the avatar part screens, and an int choice where 0 means back. The part screens write
 * each pick to both avatarData and the confirm screen's avatarParam, so the preview and the
 * confirmation stay in step.
 */
using System;
using UnityEngine;
using Circle.Data;

namespace Circle.Init
{
	/// <summary>
	/// ChangeName が使う入力画面の共通部分。案内を表示してパネルを出し、ボタンで選ばれた結果を
	/// パネルを閉じ終えた後でコールバックに渡す（DebugInputUUID と同じ流れ）
	/// </summary>
	public class InputScreen<T> : MenuBase
	{
		public TMPro.TextMeshProUGUI message;

		/// <summary>
		/// Non-null only while the screen is open; Close checks it so that clicks on a closed
		/// screen do nothing.
		/// </summary>
		Action<T> onEnd;
		T result;

		protected void Open(string text, Action<T> onEnd)
		{
			message.text = text;
			this.onEnd = onEnd;
			PanelIn();
		}

		/// <summary>
		/// Stores the result and starts the out-animation; the callback runs later from
		/// OnEndOutAnim, not here.
		/// </summary>
		protected void Close(T result)
		{
			// 開いていない画面のボタンは何もしない
			if (onEnd == null) return;
			this.result = result;
			PanelOut(null);
		}

		protected override void OnEndOutAnim()
		{
			base.OnEndOutAnim();
			// Cleared before the call, so a callback that reopens this screen with Open keeps its
			// new callback.
			Action<T> callback = onEnd;
			onEnd = null;
			callback(result);
		}
	}

	/// <summary>
	/// 名前入力。OK で入力した名前、戻るで空文字を返す
	/// </summary>
	public class InputUserName : InputScreen<string>
	{
		public TMPro.TextMeshProUGUI nameField;
		/// <summary>
		/// Holds the last text from OnEndEdit or SetFieldName. OK returns it as is, so an empty
		/// name on OK looks the same to the caller as pressing back.
		/// </summary>
		string userName = string.Empty;

		public void SetFieldName(string userName)
		{
			this.userName = userName;
			nameField.text = userName;
		}

		public void DoInputName(Action<string> onEndInputName)
		{
			Open("新しい名前を入力してください", onEndInputName);
		}

		public void OnEndEdit(string userName)
		{
			SetFieldName(userName);
		}

		public void OnClickOK()
		{
			Close(userName);
		}

		public void OnClickBack()
		{
			Close(string.Empty);
		}
	}

	/// <summary>
	/// 名前の確認。はいで true、いいえで false
	/// </summary>
	public class InputUserNameConfirm : InputScreen<bool>
	{
		public void DoInputNameConfirm(string userName, Action<bool> onEnd)
		{
			Open("「" + userName + "」に変更します。\nよろしいですか？", onEnd);
		}

		public void OnClickOK()
		{
			Close(true);
		}

		public void OnClickBack()
		{
			Close(false);
		}
	}

	/// <summary>
	/// 名前をまだ変更できない時の注意。OK で閉じる
	/// </summary>
	public class CantChangeUserName : InputScreen<bool>
	{
		public void DoCaution(Action onEnd)
		{
			// The bool result is discarded; the caller only learns that the caution was closed.
			Open("名前を変更してから一定の期間は\n名前を変更できません", ok => onEnd());
		}

		public void OnClickOK()
		{
			Close(true);
		}
	}

	/// <summary>
	/// 番号で選ぶ画面。戻るは 0、選択肢は 1 から
	/// </summary>
	public class InputSelect : InputScreen<int>
	{
		public void OnClickSelect(int num)
		{
			Close(num);
		}

		public void OnClickBack()
		{
			Close(0);
		}
	}

	/// <summary>
	/// アバターを変更するか。1 性別を変える、2 性別はそのまま見た目を変える
	/// </summary>
	public class InputChangeAvatarNow : InputSelect
	{
		public void DoInputAvatarNow(Action<int> onEnd)
		{
			Open("アバターを変更しますか？\n1: 性別を変える　2: 見た目だけ変える", onEnd);
		}
	}

	/// <summary>
	/// 性別を選び直す。1 性別を変える、2 今の性別のまま
	/// </summary>
	public class InputChangeAvatarGender : InputSelect
	{
		public void DoInputAvatarGender(Action<int> onEnd)
		{
			Open("性別を選んでください\n1: 性別を変える　2: 今の性別のまま", onEnd);
		}
	}

	/// <summary>
	/// 性別を変えるかの確認。1 性別を変える、2 今の性別のまま
	/// </summary>
	public class InputRechangeAvatarGender : InputSelect
	{
		public void DoInputRechangeGender(Action<int> onEnd)
		{
			Open("性別を変えると見た目は最初に戻ります\n1: 性別を変える　2: 今の性別のまま", onEnd);
		}
	}

	/// <summary>
	/// 見た目の部位を選ぶ画面。選んだ値は今のアバター（プレビュー）と確認画面の avatarParam に入る。
	/// OK で true、戻るで false
	/// </summary>
	public class InputChangeAvatarParts : InputScreen<bool>
	{
		public InputChangeAvatarConfirm confirm;
		public TMPro.TextMeshProUGUI partsText;

		/// <summary>
		/// Each pick is written into the game's avatarData at once, and pressing back does not undo
		/// it here.
		/// </summary>
		protected AvatarData Avatar { get { return GameManager.Instance.GameData.avatarData; } }

		public void OnClickOK()
		{
			Close(true);
		}

		public void OnClickBack()
		{
			Close(false);
		}
	}

	public class InputChangeAvatarFaceSkin : InputChangeAvatarParts
	{
		public void SetCurrentParts()
		{
			partsText.text = "顔 " + Avatar.faceType + "　肌の色 " + Avatar.skinColor;
		}

		public void DoInputAvatarFaceSkin(Action<bool> onEnd)
		{
			Open("顔と肌の色を選んでください", onEnd);
		}

		public void OnClickFaceType(int type)
		{
			// Chained assignment: the same number goes to the preview and to avatarParam, then the
			// label is refreshed.
			Avatar.faceType = confirm.avatarParam.HeadBaseType = type;
			SetCurrentParts();
		}

		public void OnClickSkinColor(int color)
		{
			Avatar.skinColor = confirm.avatarParam.BodyColorType = color;
			SetCurrentParts();
		}
	}

	public class InputChangeAvatarFaceEye : InputChangeAvatarParts
	{
		public void SetCurrentParts()
		{
			partsText.text = "目 " + Avatar.faceParts + "　目の色 " + Avatar.eyeColor;
		}

		public void DoInputAvatarFaceEye(Action<bool> onEnd)
		{
			Open("目と目の色を選んでください", onEnd);
		}

		public void OnClickFaceParts(int type)
		{
			// One pick sets the eye base and the pupil base to the same type.
			Avatar.faceParts = confirm.avatarParam.EyeBaseType = confirm.avatarParam.PupilBaseType = type;
			SetCurrentParts();
		}

		public void OnClickEyeColor(int color)
		{
			Avatar.eyeColor = confirm.avatarParam.PupilColorType = color;
			SetCurrentParts();
		}
	}

	public class InputChangeAvatarHair : InputChangeAvatarParts
	{
		public void SetCurrentParts()
		{
			partsText.text = "髪型 " + Avatar.hairType + "　髪の色 " + Avatar.hairColor;
		}

		public void DoInputAvatarHair(Action<bool> onEnd)
		{
			Open("髪型と髪の色を選んでください", onEnd);
		}

		public void OnClickHairType(int type)
		{
			Avatar.hairType = confirm.avatarParam.HairBaseType = type;
			SetCurrentParts();
		}

		public void OnClickHairColor(int color)
		{
			Avatar.hairColor = confirm.avatarParam.HairColorType = color;
			SetCurrentParts();
		}
	}

	/// <summary>
	/// 変更内容の確認。OK で onEnd(true)、戻るで onEnd(false)、性別変更で onGender、やり直しで onChange
	/// </summary>
	public class InputChangeAvatarConfirm : InputSelect
	{
		/// <summary>
		/// Filled from avatarData by SetCurrentParts and updated by the part screens through their
		/// confirm field.
		/// </summary>
		public AvatarParamInfo avatarParam = new AvatarParamInfo();
		public TMPro.TextMeshProUGUI partsText;

		/// <summary>
		/// 今のアバターの見た目を avatarParam に入れて表示する
		/// </summary>
		public void SetCurrentParts()
		{
			AvatarData avatar = GameManager.Instance.GameData.avatarData;
			avatarParam.GenderId = avatar.gender;
			avatarParam.HeadBaseType = avatar.faceType;
			avatarParam.EyeBaseType = avatarParam.PupilBaseType = avatar.faceParts;
			avatarParam.BodyColorType = avatar.skinColor;
			avatarParam.PupilColorType = avatar.eyeColor;
			avatarParam.HairBaseType = avatar.hairType;
			avatarParam.HairColorType = avatar.hairColor;
			ShowParts();
		}

		public void DoInitConfirm(Action<bool> onEnd, Action<bool> onGender, Action<bool> onChange)
		{
			// Shows avatarParam as it stands, without reloading from avatarData, so picks made
			// since SetCurrentParts are kept.
			ShowParts();
			// Maps the choice: 2 calls onGender, 3 calls onChange, and 1 calls onEnd(true). Any
			// other value, including back as 0, calls onEnd(false).
			Open("このアバターでよろしいですか？\n1: はい　2: 性別を変える　3: やり直す", num =>
			{
				if (num == 2) onGender(true);
				else if (num == 3) onChange(true);
				else onEnd(num == 1);
			});
		}

		void ShowParts()
		{
			partsText.text = string.Format("性別 {0}　顔 {1}　目 {2}　肌の色 {3}　目の色 {4}　髪型 {5}　髪の色 {6}",
				avatarParam.GenderId, avatarParam.HeadBaseType, avatarParam.EyeBaseType, avatarParam.BodyColorType,
				avatarParam.PupilColorType, avatarParam.HairBaseType, avatarParam.HairColorType);
		}
	}
}
