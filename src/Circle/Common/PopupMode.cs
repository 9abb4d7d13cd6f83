namespace Circle.Common
{
	/// <summary>
	/// ポップアップの種類。PopupManager.ShowPopupMain がこれでボタン数・ラベル・閉じるアイコン・サイズを決める
	/// </summary>
	public enum PopupMode
	{
		Custom,				// ボタン文言・閉じるアイコン・小サイズを呼び出し側が指定
		OK,					// [O K]
		Close,				// [閉じる]
		YesNoCancel,		// [はい/いいえ/キャンセル]
		OKCloseIcon,		// [O K] と閉じるアイコン
		CloseCloseIcon,		// [閉じる] と閉じるアイコン
		YesNoCloseIcon,		// [はい/いいえ] と閉じるアイコン
		YesNoTitle,			// タイトル付き [はい/いいえ]
		YesNo,				// タイトルなし [はい/いいえ]
		Yes,				// タイトルなし [はい]
		YesTitle,			// タイトル付き [はい]
		TitleCloseIcon,		// タイトル付き、閉じるアイコンのみ
		CloseIcon,			// 閉じるアイコンのみ
		SmallCloseIcon,		// 小サイズ、閉じるアイコンのみ
	}
}
