namespace Circle.Data
{
	/// <summary>
	/// ゲーム全体のデータ。static は起動中ずっと共有される値、インスタンスは GameManager が持つユーザーデータ
	/// </summary>
	public class GameData
	{
		// バージョン
		public static string ClientVersion = "1.0.2";
		public static string ResourceVersion = "100";

		// ブリッジサーバーのルートURL。起動側が設定する
		public static string UrlBridgeRoot = string.Empty;

		// エラー取得で更新されるフラグ
		public static bool updateFlg;
		public static bool errorExamineFlg;
		public static string urlUpdate = string.Empty;

		// ゲーム終了（サービス終了）の判定
		public static bool gameClosed;
		public static string closeTime = "2099/12/31 23:59:59";
	}
}
