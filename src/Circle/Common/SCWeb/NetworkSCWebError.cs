namespace Circle.Common.SCWeb
{
	/// <summary>
	/// Web API error codes. 0 is success. Codes below 0 are failures that end in a dialog (client
	/// side failures and the server's own negative codes); a server code is cast in by value.
	/// </summary>
	public enum NetworkSCWebError : int
	{
		NoError = 0,

		// 通信処理側のエラー
		NoRequest = -1,
		Unavailable = -2,
		RequestError = -3,
		NoResponse = -4,
		NotConnected = -5,
		Timeout = -6,
		CreateHttpRequest = -7,
		ParseError = -8,
		Busy = -9,
		WWWError = -10,
		OtherError = -11,
		ClosedDummy = -12,

		// サーバーが返すエラー
		Maintenance = -1000,
		InvalidClientVersion = -1001,
		InvalidDataVersion = -1002,
		LoginAccountStop = -1003,
		WebError = -90010,

		// 続行できるエラー
		DeniedUser = 1000,
		ShortageValue = 1001,
	}
}
