/*
 * Holds the process-wide, replaceable network setup: the auth, action-time, config, parse and
 * encrypt objects that requests read through static fields, plus the server address, the stage
 * name and the header key strings. SetParse swaps the parser, and NwRequest checks that parser to
 * pick its Accept header.
 */
using System;

namespace VELBEVEX.Network
{
	/// <summary>
	/// 旧通信の設定：認証・作業時間・設定・解析・暗号化のクラス、サーバアドレス、ステージ、ヘッダのキー名
	/// </summary>
	public static class NetworkSetting
	{
		public static NwAuthBase Auth = new NwAuthBase();
		public static NwAtimeBase Atime = new NwAtimeBase();
		public static NwConfig Config = new NwConfig();
		public static NwParseBase Parse = new Json.NwParse();
		public static NwEncryptBase Encrypt = new NwEncryptBase();

		// API名の前に付くサーバアドレス（API名が "/" で始まる）
		public static string ApiServerAddress = "http://sample-server.example";
		/// <summary>
		/// Static fields initialize in textual order, so Config is already set when this copies
		/// Config.Stage once. Later changes to Config are not seen here.
		/// </summary>
		public static string ApStageName = Config.Stage;

		public const string UserIdKey = "uid";
		public const string ClientVersionKey = "cver";
		public const string ActionTimeKey = "atime";
		public const string DeviceNameKey = "device";
		public const string UserAgentKey = "User-Agent";
		public const string SessionIdKey = "sid";
		public const string TransfarIdKey = "transfer_id";
		public const string TerminalIdKey = "tkey";
		public const string ApStageKey = "apstage";
		public const string PasswordKey = "password";
		public const string HashHintKey = "hkeys";
		public const string HashKey = "hash";

		/// <summary>
		/// 解析クラスを名前で切り替える（"Json.NwParse" または "MsgPack.NwParse"）
		/// </summary>
		public static void SetParse(string parseClassName)
		{
			// An unknown name throws because throwOnError is true, and a type that is not an
			// NwParseBase throws on the cast. In both cases Parse keeps its old value.
			Parse = (NwParseBase)Activator.CreateInstance(Type.GetType(parseClassName, true));
		}
	}

	/// <summary>
	/// 旧通信の認証情報（SCWeb と同じ項目）
	/// </summary>
	public class NwAuthBase : NwSCWebAuthBase
	{
	}

	/// <summary>
	/// 旧通信の設定（クライアントバージョン、固定ハッシュキー等は SCWeb と同じ）
	/// </summary>
	public class NwConfig : NwSCWebConfig
	{
	}

	/// <summary>
	/// 作業時間（送信時刻の UNIX 秒）を作る
	/// </summary>
	public class NwAtimeBase
	{
		public virtual string Create()
		{
			// Whole seconds since the Unix epoch in UTC, so the device's time zone does not change
			// the value.
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
		}
	}

	/// <summary>
	/// トークンを鍵にした暗号化
	/// </summary>
	public class NwEncryptBase
	{
		public virtual string EncryptByToken(string text, string token)
		{
			return Encrypter.Encrypt(text, token);
		}
	}

	/// <summary>
	/// 返答：結果コード（正常なら空）、本文の文字列とバイト列
	/// </summary>
	public class HttpResponse
	{
		public string Result;
		public string Text;
		public byte[] Bytes;
	}

	/// <summary>
	/// 通信エラー：クライアント側のエラー種別、またはサーバが返した結果コードとメッセージ
	/// </summary>
	public class NetworkError
	{
		public enum ErrorType { None, Client, Server }

		public enum ClientType { ParseError }

		/// <summary>
		/// A client error leaves Code and Message null. A server error leaves Client at ParseError,
		/// the enum's default.
		/// </summary>
		public ErrorType Type { get; private set; }
		public ClientType Client { get; private set; }
		public string Code { get; private set; }
		public string Message { get; private set; }

		public NetworkError(ClientType type)
		{
			Type = ErrorType.Client;
			Client = type;
		}

		public NetworkError(string code, string message)
		{
			Type = ErrorType.Server;
			Code = code;
			Message = message;
		}
	}
}
