/*
 * Lets callers write ErrorCode.None for NetworkSCWebError.NoError, value 0.
 */
namespace Circle.Common.SCWeb
{
	/// <summary>
	/// 通信結果の「エラーなし」の別名
	/// </summary>
	public static class ErrorCode
	{
		public const NetworkSCWebError None = NetworkSCWebError.NoError;
	}
}
