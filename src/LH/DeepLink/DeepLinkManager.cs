/*
 * Keeps the latest deep-link URL: ReceiveUrl logs and stores it and sets GameData.isNewSchemeGet,
 * while ResetUrl clears only the URL.
 */
namespace LH.DeepLink
{
	/// <summary>
	/// アプリを開いたディープリンクの URL を持つ。端末がリンクでアプリを開くと ReceiveUrl が呼ばれる
	/// </summary>
	public static class DeepLinkManager
	{
		public static string Url { get; private set; } = string.Empty;

		public static void ReceiveUrl(string url)
		{
			UnityEngine.Debug.Log("DeepLink URL=" + url);
			Url = url;
			Circle.Data.GameData.isNewSchemeGet = true;
		}

		public static void ResetUrl()
		{
			Url = string.Empty;
		}
	}
}
