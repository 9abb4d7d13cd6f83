namespace Circle.Common
{
	/// <summary>
	/// ポップアップのウィンドウの大きさ。ボタンの有無と合わせて PopupManager.SetPopupSize がサイズを選ぶ
	/// </summary>
	public enum PopupSize
	{
		Normal,		// 本文のみ
		Title,		// タイトルと本文
		Small,		// 小さい本文のみ (ボタンなし)
	}
}
