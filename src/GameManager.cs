using UnityEngine;
using Circle.Data;

/// <summary>
/// ゲーム全体のデータとマスターデータを持つマネージャー。GameController と一緒にシーンをまたいで残る
/// </summary>
public class GameManager : SingletonMonoBehaviour<GameManager>
{
	public GameData GameData = new GameData();

	public Circle.Data.UnitMaster.UnitMaster UnitMaster { get { return GameMaster.GetData<Circle.Data.UnitMaster.UnitMaster>(); } }

	// アプリ内の Web ビュー
	public WebViewManager webViewManager = new WebViewManager();

	// ディープリンクの URL (...?user_id=N&pass=N) からお誘いの相手とパスを読み直す
	public void RegetScheme()
	{
		ClearCurrentScheme();
		string url = LH.DeepLink.DeepLinkManager.Url;
		foreach (string pair in url.Substring(url.IndexOf('?') + 1).Split('&'))
		{
			string[] keyValue = pair.Split('=');
			if (keyValue[0] == "user_id") int.TryParse(keyValue[keyValue.Length - 1], out GameData.schemeUserId);
			if (keyValue[0] == "pass") int.TryParse(keyValue[keyValue.Length - 1], out GameData.schemePass);
		}
	}

	public void ClearCurrentScheme()
	{
		GameData.schemeUserId = 0;
		GameData.schemePass = 0;
	}

	public void ClearNewScheme()
	{
		GameData.isNewSchemeGet = false;
	}

	public void ClearAllScheme()
	{
		ClearCurrentScheme();
		ClearNewScheme();
	}
}
