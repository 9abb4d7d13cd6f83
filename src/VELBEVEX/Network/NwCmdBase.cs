/*
 * Base class for network commands. It collects POST form fields and header values, then signs each
 * request with an HMAC-SHA256 hash over a canonical string built from selected header values, the
 * form fields and the API name, keyed by the auth token. ExecCmd runs the steps in a fixed order:
 * register the header value rules, pick the ordered hash keys, reset and refill the parameters in
 * Init, then build the form in Exec. The shared lists and dictionaries are read again later by
 * GetHash and GetHkeys. A status of Init, Connecting or Finished, plus an error object, is driven
 * by StartConnect, Finish and the parse methods. Response bodies can be hashed with the token or
 * with a fixed key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;

namespace VELBEVEX.Network
{
	/// <summary>
	/// 通信をする際の共通の処理を記述しています
	/// </summary>
	public abstract class NwCmdBase
	{
		/// <summary>
		/// Not assigned in this class: a subclass must set it before ExecCmd, because Init reads
		/// urlData.ApiName.
		/// </summary>
		protected UrlData urlData;
		/// <summary>
		/// Stays null until Finish or _ParseAsError sets it; StartConnect resets it to null.
		/// </summary>
		NetworkError error;
		WWWForm requestForm;
		Status status;
		
		/// <summary>
		/// Maps a header key to a getter that is called only when the hash source is built, so
		/// values such as atime are read at that moment rather than when the rule is registered.
		/// </summary>
		protected Dictionary<string, Func<string>> hkeyRules = new Dictionary<string, Func<string>>();
		/// <summary>
		/// Ordered list of keys; this order fixes the order of pairs in both the hash source and
		/// GetHkeys.
		/// </summary>
		protected List<string> hkeys = new List<string>();
		protected Dictionary<string, string> headerParam = new Dictionary<string, string>();
		/// <summary>
		/// Kept as a list rather than a dictionary so duplicate names are allowed and insertion
		/// order is preserved.
		/// </summary>
		protected List<KeyValuePair<string, string>> wwwParam = new List<KeyValuePair<string, string>>();
		string requestUrl = string.Empty;
		/// <summary>
		/// Set by Exec and returned by the ActionTimeKey rule, so a hash built before Exec uses an
		/// empty string or the previous value.
		/// </summary>
		string atime = string.Empty;
		
		/// <summary>
		/// URLの情報
		/// </summary>
		public UrlData URLData {
			get {
				return urlData;
			}
		}
		
		/// <summary>
		/// リクエストURL
		/// </summary>
		public string RequestUrl {
			get {
				return requestUrl;
			}
		}
		
		/// <summary>
		/// Wwwフォーム
		/// </summary>
		public WWWForm RequestForm {
			get {
				return requestForm;
			}
		}
		
		/// <summary>
		/// クライアントからリクエストした際にリクエストヘッダに含めるパラメータ名のリスト
		/// </summary>
		public List<string> HeaderKeys {
			get {
				return hkeys;
			}
		}
		
		/// <summary>
		/// リクエストヘッダに含めるパラメータ名のリスト
		/// </summary>
		public Dictionary<string, System.Func<string>> HeaderKeyRules {
			get {
				return hkeyRules;
			}
		}
		
		/// <summary>
		/// クライアントからリクエストした際にリクエストヘッダに含めるパラメータのDictionary
		/// </summary>
		public Dictionary<string, string> HeaderParam {
			get {
				return headerParam;
			}
		}
		
		/// <summary>
		/// エラー情報
		/// </summary>
		public NetworkError Error {
			get {
				return error;
			}
		}
		
		/// <summary>
		/// エラーが発生しているかどうか
		/// </summary>
		public bool IsError {
			get {
				// A non-null error whose Type is None still counts as no error.
				return error != null && error.Type != NetworkError.ErrorType.None;
			}
		}
		
		/// <summary>
		/// NetworkSettingが持つ認証に必要な情報
		/// </summary>
		public NwAuthBase Auth {
			get {
				return NetworkSetting.Auth;
			}
		}
		
		/// <summary>
		/// NetworkSettingが持つ作業時間に必要な情報
		/// </summary>
		public NwAtimeBase Atime {
			get {
				return NetworkSetting.Atime;
			}
		}
		
		/// <summary>
		/// NetworkSettingが持つ設定に必要な情報
		/// </summary>
		public NwConfig Config {
			get {
				return NetworkSetting.Config;
			}
		}
		
		/// <summary>
		/// NetworkSettingが持つ解析に必要な情報
		/// </summary>
		public NwParseBase Parser {
			get {
				return NetworkSetting.Parse;
			}
		}
		
		/// <summary>
		/// NetworkSettingが持つ暗号化に必要な情報
		/// </summary>
		public NwEncryptBase Encrypter {
			get {
				return NetworkSetting.Encrypt;
			}
		}
		
		/// <summary>
		/// 通信を開始する
		/// </summary>
		public void ExecCmd ()
		{
			// Init clears wwwParam and headerParam, so Set*Param calls made before ExecCmd are
			// lost; parameters must be added in the AddPost and AddHeader overrides, which Init
			// calls.
			AddHkeyRules ();
			AddHkeys ();
			Init ();
			Exec ();
		}
		
		/// <summary>
		/// 通信前の必要な初期化
		/// </summary>
		protected void Init ()
		{
			//フォームを初期化
			requestForm = new WWWForm ();
			// Clearing lets ExecCmd run again without duplicating fields; headerParam.Add would
			// also throw on a repeated key if it were not cleared.
			wwwParam.Clear ();
			headerParam.Clear ();
			
			// Plain concatenation with no separator, so the server address or the API name must
			// supply any '/'.
			requestUrl = NetworkSetting.ApiServerAddress + urlData.ApiName;
			NwLogger.WriteLog ("requestUrl: " + requestUrl, true);
			
			/*新通信共通のパラメータを追加*/
			//パラメータを追加
			AddPost ();
			AddHeader ();
			
			status = Status.Init;
		}
		
		/// <summary>
		/// 新通信共通の通信を開始する
		/// </summary>
		protected void Exec ()
		{
			NwLogger.AddLog ("requestHeaders...");
			
			// One action time per Exec; the ActionTimeKey rule later returns this same value when
			// the hash is computed.
			atime = Atime.Create ();
			
			//送信パラメータをログに残す
			foreach (KeyValuePair<string, string> val in wwwParam) {
				// Fields with a null value are left out of the form, and CreateHashSource also
				// skips null non-array values.
				if (val.Value != null) {
					NwLogger.AddLog ("key: " + val.Key + " value: " + val.Value);
					requestForm.AddField (val.Key, val.Value);
				}
			}
			NwLogger.WriteLog (null, false);
		}
		
		/// <summary>
		/// 接続中にする
		/// </summary>
		public void StartConnect ()
		{
			status = Status.Connecting;
			error = null;
		}
		
		/// <summary>
		/// リセットする
		/// </summary>
		public void ResetCmd ()
		{
			// Only the status is reset; the error and the collected parameters are kept.
			status = NwCmdBase.Status.Init;
		}
		
		/// <summary>
		/// POST setters append, so the same name may appear more than once and keeps its position.
		/// </summary>
		public void SetPostIntParam (string name, int value)
		{
			wwwParam.Add (NewPair (name, value.ToString ()));
		}
		
		public void SetPostLongParam (string name, long value)
		{
			wwwParam.Add (NewPair (name, value.ToString ()));
		}
		
		public void SetPostStrParam (string name, string value)
		{
			wwwParam.Add (NewPair (name, value));
		}
		
		/// <summary>
		/// float.ToString uses the current culture, so the decimal separator follows the device
		/// locale.
		/// </summary>
		public void SetPostFloatParam (string name, float value)
		{
			wwwParam.Add (NewPair (name, value.ToString ()));
		}
		
		public void SetPostBoolParam (string name, bool value)
		{
			// Booleans are sent as "true" or "false".
			wwwParam.Add (NewPair (name, value.ToString ().ToLower ()));
		}
		
		/// <summary>
		/// Each element becomes its own indexed field; for example ("ids", {5, 7}) adds ids[0]=5
		/// and ids[1]=7. An empty array adds nothing.
		/// </summary>
		public void SetPostArrayParam<T> (string name, T[] values)
		{
			for (int i = 0; i < values.Length; i++) {
				wwwParam.Add (NewPair (string.Format ("{0}[{1}]", name, i), values [i].ToString ()));
			}
		}
		
		/// <summary>
		/// Dictionary.Add throws ArgumentException if the same header name is set twice.
		/// </summary>
		public void SetHeaderIntParam (string name, int value)
		{
			headerParam.Add (name, value.ToString ());
		}
		
		public void SetHeaderLongParam (string name, long value)
		{
			headerParam.Add (name, value.ToString ());
		}
		
		public void SetHeaderStrParam (string name, string value)
		{
			headerParam.Add (name, value);
		}
		
		public void SetHeaderFloatParam (string name, float value)
		{
			headerParam.Add (name, value.ToString ());
		}
		
		public void SetHeaderBoolParam (string name, bool value)
		{
			headerParam.Add (name, value.ToString ().ToLower ());
		}
		
		public void SetHeaderArrayParam<T> (string name, T[] values)
		{
			for (int i = 0; i < values.Length; i++) {
				headerParam.Add (string.Format ("{0}[{1}]", name, i), values [i].ToString ());
			}
		}
		
		/// <summary>
		/// Send処理で共通して必要なOSやVesion等の送信パラメータを追加する
		/// </summary>
		protected virtual void AddPost ()
		{
			
		}
		
		/// <summary>
		/// Header処理で必要なOSやVesion等の送信パラメータを追加する
		/// </summary>
		protected virtual void AddHeader ()
		{
			
		}
		
		/// <summary>
		/// Hashのテキストにするためのデータの插入
		/// </summary>
		protected virtual void AddHkeyRules ()
		{
			// Cleared first because Dictionary.Add throws on duplicate keys when ExecCmd runs
			// again.
			hkeyRules.Clear ();
			
			// リクエストヘッダに必要なパラメータ
			hkeyRules.Add (NetworkSetting.UserIdKey, () => {
				return Auth.UserId;
			});
			hkeyRules.Add (NetworkSetting.ClientVersionKey, () => {
				return Config.ClientVersion;
			});
			hkeyRules.Add (NetworkSetting.ActionTimeKey, () => {
				return atime;
			});
			hkeyRules.Add (NetworkSetting.DeviceNameKey, () => {
				return Auth.DeviceName;
			});
			hkeyRules.Add (NetworkSetting.UserAgentKey, () => {
				return Auth.UserAgent;
			});
			hkeyRules.Add (NetworkSetting.SessionIdKey, () => {
				return Auth.SessionId;
			});
			hkeyRules.Add (NetworkSetting.TransfarIdKey, () => {
				return Auth.TransferId;
			});
			hkeyRules.Add (NetworkSetting.TerminalIdKey, () => {
				return Auth.TerminalId;
			});
			hkeyRules.Add (NetworkSetting.ApStageKey, () => {
				return NetworkSetting.ApStageName;
			});
			// Encrypted with the token; this rule applies only if PasswordKey is added to hkeys,
			// which the default AddHkeys does not do, and the same holds for TransfarIdKey and
			// TerminalIdKey.
			hkeyRules.Add (NetworkSetting.PasswordKey, () => {
				return EncryptByToken (Auth.UserPassword);
			});
		}
		
		/// <summary>
		/// Hashを作るためのパラメータを追加
		/// </summary>
		protected virtual void AddHkeys ()
		{
			// The server must rebuild the hash source in this same key order for the signatures to
			// match.
			hkeys.Clear ();
			
			// リクエストヘッダに必要なパラメータ
			hkeys.Add (NetworkSetting.UserIdKey);
			hkeys.Add (NetworkSetting.ClientVersionKey);
			hkeys.Add (NetworkSetting.ActionTimeKey);
			hkeys.Add (NetworkSetting.DeviceNameKey);
			hkeys.Add (NetworkSetting.UserAgentKey);
			hkeys.Add (NetworkSetting.SessionIdKey);
			hkeys.Add (NetworkSetting.ApStageKey);
		}
		
		/// <summary>
		/// Hash生成に必要なハッシュ元を生成して、Hash値を返す
		/// </summary>
		public string GetHash ()
		{
			// Call after ExecCmd, since the action time rule depends on the atime value set by
			// Exec.
			string src = CreateHashSource ();
			NwLogger.AddLog ("hash_source :" + src);
			return CreateHash (src);
		}
		
		/// <summary>
		/// 含んでいるパラメータ名をカンマ区切りで取得します
		/// </summary>
		/// <returns>含んでいるパラメータをカンマ区切りにした文字列</returns>
		public string GetHkeys ()
		{
			// Lists the hkeys except the hash keys, then the non-array POST names, then each array
			// base name once; for example, hkeys [a, b] and POST fields x, ids[0], ids[1] give
			// "a,b,x,ids".
			StringBuilder sb = new StringBuilder ();
			
			foreach (string key in hkeys) {
				if (key != NetworkSetting.HashHintKey && key != NetworkSetting.HashKey) {
					sb.Append (key + ",");
				}
			}
			foreach (KeyValuePair<string, string> kvPair in wwwParam) {
				string name = kvPair.Key;
				if (name.IndexOf ('[') < 0) {
					sb.Append (name + ",");
				}
			}
			List<string> nameList = new List<string> ();
			foreach (KeyValuePair<string, string> kvPair in wwwParam) {
				string name = kvPair.Key;
				int index = name.IndexOf ('[');
				if (index >= 0) {
					name = name.Substring (0, index);
					if (nameList.Contains (name) == false) {
						sb.Append (name + ",");
						nameList.Add (name);
					}
				}
			}
			// Drops the trailing comma; with no names the result is an empty string.
			if (sb.Length > 0) {
				sb.Remove (sb.Length - 1, 1);
			}
			return sb.ToString ();
		}
		
		/// <summary>
		/// Hash生成に必要なハッシュ元を生成する
		/// </summary>
		/// <returns>the hash source.</returns>
		string CreateHashSource ()
		{
			// Builds "key=value&" pairs. A rule wins over a headerParam entry with the same key,
			// and keys with neither are only logged.
			StringBuilder source = new StringBuilder ();
			
			foreach (string key in hkeys) {
				if (hkeyRules.ContainsKey (key) == true) {
					source.AppendFormat ("{0}={1}&", key, Encode (hkeyRules [key] ()));
				} else if (headerParam.ContainsKey (key) == true) {
					source.AppendFormat ("{0}={1}&", key, Encode (headerParam [key]));
				} else if (key != NetworkSetting.HashHintKey && key != NetworkSetting.HashKey) {
					NwLogger.AddLog ("**** NotFoundKey in hkeyRules: " + key);
				}
			}
			NwLogger.WriteLog (null, false);
			
			// Non-array fields come first and array fields after them, whatever their insertion
			// order; for example, adding ids[0]=5 and then x=1 gives "x=1&ids%5B0%5D=5".
			foreach (KeyValuePair<string, string> kvPair in wwwParam) {
				string name = kvPair.Key;
				if (name.IndexOf ('[') < 0 && kvPair.Value != null) {
					source.AppendFormat ("{0}={1}&", Encode (name), EncodeUtf8 (kvPair.Value));
				}
			}
			foreach (KeyValuePair<string, string> kvPair in wwwParam) {
				string name = kvPair.Key;
				if (name.IndexOf ('[') >= 0) {
					source.AppendFormat ("{0}={1}&", Encode (name), EncodeUtf8 (kvPair.Value));
				}
			}
			// The final '&' is removed and the API name is appended with no separator, so
			// "...&x=1" with API "foo" ends as "...&x=1foo".
			if (source.Length > 0) {
				source.Remove (source.Length - 1, 1);
			}
			source.Append (urlData.ApiName);
			return source.ToString ();
		}
		
		string EncodeUtf8 (string src)
		{
			// Escapes with Unity's UTF-8 escaping, then normalizes the result: percent escapes get
			// uppercase hex (%2f becomes %2F), '+' is kept, and every other character passes
			// through Encode.
			string encode = WWW.EscapeURL (src, System.Text.Encoding.UTF8);
			
			StringBuilder encode_sb = new StringBuilder ();
			int length = encode.Length;
			for (int i = 0; i < length; i++) {
				if (encode [i] == '%') {
					encode_sb.AppendFormat ("%{0}", encode.Substring (i + 1, 2).ToUpper ());
					// Skips the two hex digits that were just copied.
					i = i + 2;
				} else if (encode [i] == '+') {
					encode_sb.Append (encode [i].ToString ());
				} else {
					// A character left unescaped by EscapeURL but outside EncodeURL's unreserved
					// set is percent-encoded here.
					encode_sb.Append (Encode (encode [i].ToString ()));
				}
			}
			
			return encode_sb.ToString ();
		}
		
		string Encode (string text)
		{
			// A null or empty value becomes an empty string, so a null rule result yields "key=".
			if (string.IsNullOrEmpty (text) == true) {
				return string.Empty;
			}
			return EncodeURL (text).Replace (" ", "+");
		}
		
		/// <summary>
		/// Works on UTF-16 chars, not UTF-8 bytes: unreserved chars are kept and others become '%'
		/// plus the char code in at least two uppercase hex digits, so '[' becomes %5B and U+3042
		/// becomes %3042.
		/// </summary>
		static string EncodeURL (string value)
		{
			string unreservedChars = "-_.~" + "abcdefghijklmnopqrstuvwxyz" + "ABCDEFGHIJKLMNOPQRSTUVWXYZ" + "0123456789";
			StringBuilder result = new StringBuilder ();
			foreach (var c in value) {
				if (unreservedChars.IndexOf (c) != -1) {
					result.Append (c);
				} else {
					result.AppendFormat ("%{0:X2}", (int)c);
				}
			}
			return result.ToString ();
		}
		
		/// <summary>
		/// ハッシュ元から、 トークンを使用して Hash値を生成する
		/// </summary>
		/// <param name="str">ハッシュ値を生成する元となる値</param>
		/// <returns>生成したHash値</returns>
		string CreateHash (string str)
		{
			// Both the source string and the token are converted to UTF-8 bytes; the token is the
			// HMAC key.
			return CreateHash (Encoding.UTF8.GetBytes (str), Encoding.UTF8.GetBytes (Auth.Token));
		}
		
		string CreateHash (byte[] src, byte[] key)
		{
			// The 32-byte HMAC-SHA256 result is returned as 64 lowercase hex characters; each byte
			// is padded to two digits, so 0x0a gives "0a".
			HMACSHA256 hmacSha256 = new HMACSHA256 (key);
			byte[] data = hmacSha256.ComputeHash (src);
			hmacSha256.Clear ();
			 
			StringBuilder sb = new StringBuilder ();
			foreach (byte b in data) {
				sb.Append (Convert.ToString (b, 16).PadLeft (2, '0'));
			}
			return sb.ToString ();
		}
		
		/// <summary>
		/// サーバから受け取ったResponseBodyとトークンを使用して Hash値を生成します
		/// </summary>
		/// <param name="src">Response Body</param>
		public string CreateResponseHash (byte[] src)
		{
			// Applies the same signing to the raw response bytes, so the result can be compared
			// with a hash sent by the server.
			return CreateHash (src, Encoding.UTF8.GetBytes (Auth.Token));
		}
		
		/// <summary>
		/// サーバから受け取ったResponseBodyと固定キーを使用して Hash値を生成します
		/// </summary>
		/// <param name="src">Response Body</param>
		public string CreateResponseHashByFixedKey (byte[] src)
		{
			return CreateHash (src, Encoding.UTF8.GetBytes (Config.FixedHashKey));
		}
		
		/// <summary>
		/// keyとvalをセットにしたpairを返す
		/// </summary>
		KeyValuePair<string, string> NewPair (string key, string val)
		{
			return new KeyValuePair<string, string> (key, val);
		}
		
		/// <summary>
		/// 通信終了
		/// </summary>
		public void Finish (NetworkError error)
		{
			// Marks the command Finished; a null or None-typed error means IsError is false.
			status = Status.Finished;
			this.error = error;
		}
		
		/// <summary>
		/// 正常結果の解析を行う
		/// 例外は基本的に呼び出し元のキャッチ文で行うが、場合によってはこの関数内部で対抗処理を入れる
		/// </summary>
		public virtual NetworkError Parse (string resText)
		{
			// The default returns the current error without reading the body; subclasses override
			// it to parse the result.
			return error;
		}
		
		/// <summary>
		/// バイト列を正常結果の解析を行う
		/// 例外は基本的に呼び出し元のキャッチ文で行うが、場合によってはこの関数内部で対抗処理を入れる
		/// </summary>
		public virtual NetworkError Parse (byte[] bytes)
		{
			return error;
		}
		
		/// <summary>
		/// 異常結果の解析を行う
		/// </summary>
		public virtual NetworkError ParseAsError (string resultCode, string resText)
		{
			// The error body is read as a Result<string> whose data field holds the message.
			var res = Parser.ToObject<NwParseBase.Result<string>> (resText);
			return _ParseAsError (resultCode, res.data);
		}
		public virtual NetworkError ParseAsError (string resultCode, byte[] bytes)
		{
			var res = Parser.ToObject<NwParseBase.Result<string>> (bytes);
			return _ParseAsError (resultCode, res.data);
		}
		NetworkError _ParseAsError (string resultCode, string errorMessage)
		{
			// Records the result code and message and marks the command Finished, so IsFinished
			// becomes true.
			error = new NetworkError (resultCode, errorMessage);
			status = Status.Finished;
			return error;
		}
		
		/// <summary>
		/// 結果をチェックしエラー情報を返します
		/// </summary>
		/// <param name="result">チェックする結果</param>
		/// <returns>解析エラーのエラー情報</returns>
		protected virtual NetworkError CheckError (Hashtable result)
		{
			// The default always reports a client ParseError; subclasses override it to inspect
			// the result.
			return new NetworkError (NetworkError.ClientType.ParseError);
		}
		
		/// <summary>
		/// 初期化状態かどうか
		/// </summary>
		/// <returns>初期化状態ならTrue、それ以外はFalse</returns>
		public bool IsInit ()
		{
			return status == Status.Init;
		}
		
		/// <summary>
		/// 終了状態かどうか
		/// </summary>
		/// <returns>終了状態ならTrue、それ以外はFalse</returns>
		public bool IsFinished ()
		{
			return status == Status.Finished;
		}
		
		/// <summary>
		/// 接続中かどうか
		/// </summary>
		/// <returns>接続中ならTrue、それ以外はFalse</returns>
		public bool IsConnecting ()
		{
			return status == Status.Connecting;
		}
		
		/// <summary>
		/// 共有キーで暗号化
		/// </summary>
		/// <param name="text">クリアテキスト</param>
		/// <returns>暗号テキスト</returns>
		protected string EncryptByToken (string text)
		{
			return Encrypter.EncryptByToken (text, Auth.Token);
		}
		
		public enum Status
		{
			Init,
			Connecting,
			Finished
		}
		
		/// <summary>
		/// 経路の設定
		/// </summary>
		public class UrlData
		{
			/// <summary>
			/// Defaults: POST, no OAuth, retry enabled and available; the API name comes from the
			/// constructor.
			/// </summary>
			bool useOAuth = false;
			string method = "POST";
			string apiName = string.Empty;
			bool isRetry = true;
			bool isAvailable = true;
			
			/// <summary>
			/// 指定したAPI名でUrlDataの初期化をする
			/// </summary>
			/// <param name="apiName">API名</param>
			public UrlData (string apiName)
			{
				ApiName = apiName;
			}
			
			/// <summary>
			/// メッセージ送信形式（"GET"または"POST"しか指定できません）
			/// </summary>
			public string Method {
				set {
					method = value;
				}
				get {
					return method;
				}
			}
			
			public string ApiName {
				set {
					apiName = value;
				}
				get {
					return apiName;
				}
			}
			
			/// <summary>
			/// OAuth（2.0）認証の使用の設定
			/// </summary>
			/// <value>
			/// 使用する場合はTrue、使用しない場合はFalse
			/// </value>
			public bool UseOAuth {
				set {
					useOAuth = value;
				}
				get {
					return useOAuth;
				}
			}
			
			public bool IsRetry {
				set {
					isRetry = value;
				}
				get {
					return isRetry;
				}
			}
			
			public bool IsAvailable {
				get {
					return isAvailable;
				}
				set {
					isAvailable = value;
				}
			}

		}
	}
}
