/*
 * Builds and sends one web API command and reads its reply. A subclass sets a UrlData, queues form
 * fields or a JSON body, and ExecCmd turns these into a URL and a form. CreateHTTPRequest then
 * copies the URL, the body and the headers onto an NwSCWebRequestBase, taking each header value
 * from a named rule. Auth, config and parser objects come from the NetworkSCWebSetting singleton
 * when the command is built. Replies pass through GetJsonData or DecodeGZipData, which record the
 * server's error code and message, and Get helpers walk key paths in the LitJson tree to fill
 * player, raid and reward objects.
 */
using System.Collections;
using System.Text;
using VELBEVEX.Network;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Circle.Data;
using Circle.Common.SCWeb;
using LitJson;
using Unity.IO.Compression;

/// <summary>
/// A subclass must set urlData and usually overrides AddPost to queue parameters or call
/// SetSCWebData. Callers then run ExecCmd, then CreateHTTPRequest, then a Parse overload once the
/// response arrives. Init resets the per-request state, so the same instance can run again by
/// calling ExecCmd once more.
/// </summary>
public abstract class NwSCWebCmdBase
{
	/// <summary>
	/// A command is Init after Init or ResetCmd, Connecting after StartConnect, and Finished after
	/// Finish or an error parse. IsInit, IsConnecting and IsFinished read this value.
	/// </summary>
	public enum Status
	{
		Init,
		Connecting,
		Finished
	}

	/// <summary>
	/// Per-command endpoint options. With IsBridge set, ApiName is the whole request URL and the
	/// JSON body is sent as plain UTF-8. Otherwise the URL is the protocol plus the configured base
	/// URL, and SetSCWebData writes ApiName into the JSON body.
	/// </summary>
	public class UrlData
    {
        /// <summary>
        /// CreateHTTPRequest only compares this with "GET"; any other value takes the form or body
        /// path.
        /// </summary>
        private string method = "POST";
        /// <summary>
        /// When empty, Init falls back to the configured protocol.
        /// </summary>
        private string protocol = string.Empty;
        private string apiName = string.Empty;
        /// <summary>
        /// GetHashKey uses the configured fixed key when this is true and the auth token when it is
        /// false.
        /// </summary>
        private bool isFixedKeyHash = false;
        private bool useOAuth = false;
        private bool isRetry = true;
        private bool isAvailable = true;
        private bool isBridge = false;
        /// <summary>
        /// For a command that isn't bridged, true makes Init append the escaped session id as the s
        /// query parameter.
        /// </summary>
        private bool isUseSeesionId = true;
        /// <summary>
        /// When true, the auth class's shared key goes to ScwebEncrypter; when false, an empty
        /// string does.
        /// </summary>
        private bool isUsePrivateKey = true;
        private bool isDeepRetry = false;
		
        /// <summary>
        /// Only these five options can be set here. Method, Protocol, IsFixedKeyHash, UseOAuth,
        /// IsRetry and IsAvailable keep their field defaults unless set through their properties.
        /// </summary>
        public UrlData(string apiName, bool isBridge = false, bool isUseSeesionId = true, bool isUsePrivateKey = true, bool isDeepRetry = false)
        {
            this.ApiName = apiName;
            this.IsBridge = isBridge;
            this.IsUseSeesionId = isUseSeesionId;
            this.IsUsePrivateKey = isUsePrivateKey;
            this.IsDeepRetry = isDeepRetry;
        }
        
        public string Method { get { return this.method; } set { this.method = value; } }
        public string Protocol { get { return this.protocol; } set { this.protocol = value; } }
        public string ApiName { get { return this.apiName; } set { this.apiName = value; } }
        public bool IsFixedKeyHash { get { return this.isFixedKeyHash; } set { this.isFixedKeyHash = value; } }
        public bool UseOAuth { get { return this.useOAuth; } set { this.useOAuth = value; } }
        public bool IsRetry { get { return this.isRetry; } set { this.isRetry = value; } }
        public bool IsAvailable { get { return this.isAvailable; } set { this.isAvailable = value; } }
        public bool IsBridge { get { return this.isBridge; } set { this.isBridge = value; } }
        public bool IsUseSeesionId { get { return this.isUseSeesionId; } set { this.isUseSeesionId = value; } }
        public bool IsUsePrivateKey { get { return this.isUsePrivateKey; } set { this.isUsePrivateKey = value; } }
        public bool IsDeepRetry { get {return this.isDeepRetry; } set {this.isDeepRetry = value;} }
	}

    /// <summary>
    /// Produces one header value when called. Rules run while the request is built, so they read
    /// the auth and config values current at that moment, not those at construction.
    /// </summary>
    protected delegate string HkeyRulesFunc();

	/// <summary>
	/// Form fields in the order they were queued. Because this is a list, the same name can be
	/// queued twice and both entries reach the form. The Set...Param helpers fill it, Init clears
	/// it and Exec copies it into the form.
	/// </summary>
	private List<KeyValuePair<string, string>> wwwParam = new List<KeyValuePair<string, string>>();
	/// <summary>
	/// Exec puts these values into the {0}, {1}… placeholders of the request URL; Init clears the
	/// list.
	/// </summary>
	private List<string> urlParam = new List<string>();
    /// <summary>
    /// Maps a header name to its value rule. A header is sent only when its name is also in hkeys,
    /// and a name in hkeys with no rule makes CreateHTTPRequest return CreateHttpRequest.
    /// </summary>
    protected Dictionary<string, HkeyRulesFunc> hkeyRules = new Dictionary<string, HkeyRulesFunc>();
    /// <summary>
    /// Header names sent with each request, in this order. The base list holds only Content-Type,
    /// and subclasses extend it in an AddHkeys override.
    /// </summary>
    protected List<string> hkeys = new List<string>();
    private static HkeyRulesFunc cos = null;
	/// <summary>
	/// Must be set before ExecCmd, because Init reads it without a null check.
	/// </summary>
	protected UrlData urlData;
	protected JsonData jsonData;

    /// <summary>
    /// Transport-level result. StartConnect resets it to NoError, and Finish, SetError and
    /// ParseAsError overwrite it.
    /// </summary>
    private NetworkSCWebError errorCode = NetworkSCWebError.NoError;

    public NetworkSCWebError ErrorCode { get { return this.errorCode; } }

    private string errorMessage;

    public string ErrorMessage
    {
        get { return errorMessage; }
        protected set { errorMessage = value; }
    }

    /// <summary>
    /// Code from the response JSON's error.code, set by GetJsonData. Init resets it to 0, which
    /// GetErrorCode treats as no error.
    /// </summary>
    protected int sCWebErrorCode;
    public int SCWebErrorCode { get { return this.sCWebErrorCode; } }
    protected string sCWebErrorMessage;
    public string SCWebErrorMessage { get { return this.sCWebErrorMessage; } }

    /// <summary>
    /// Request body as JSON, written by SetSCWebData. While it is empty, CreateHTTPRequest sends
    /// only the form fields. Init does not clear it.
    /// </summary>
    protected string json = String.Empty;
    
	/// <summary>
	/// Init creates a new form, Exec fills it and CreateHTTPRequest hands it to the request, so
	/// these three steps must run in that order.
	/// </summary>
	private WWWForm requestForm;
	/// <summary>
	/// Init builds it, Exec may format it and CreateHTTPRequest reads it.
	/// </summary>
	private string requestUrl;
	protected System.Random random = new System.Random();
	private Status status;
	
    protected NwSCWebAuthBase authClass;
    protected NwSCWebConfig configClass;
    protected NwSCWebParseBase parserClass;

    /// <summary>
    /// These setters are write-only; the code reads the protected fields behind them.
    /// </summary>
    public NwSCWebAuthBase Auth { set { this.authClass = value; } }
    public NwSCWebConfig Config { set { this.configClass = value; } }
    public NwSCWebParseBase Parser { set { this.parserClass = value; } }
    
    /// <summary>
    /// Returns the command's own UrlData object, so a change made through it applies at the next
    /// Init.
    /// </summary>
    public UrlData GetUrlData()
    {
        return urlData;
    }

    /// <summary>
    /// The three setup calls are virtual and run from the base constructor. An override therefore
    /// runs before the derived constructor's own body and cannot rely on fields that body sets.
    /// </summary>
    public NwSCWebCmdBase()
	{
		SetClasses();
		AddHkeyRules();
        AddHkeys();
	}

	#region 初期化 / 実行系 メソッド

    /// <summary>
    /// Copies the auth, config and parser objects from the NetworkSCWebSetting singleton into this
    /// command, where the header rules, Init and the parse helpers read them.
    /// </summary>
    protected virtual void SetClasses()
    {
        NetworkSCWebSetting setting = SingletonMonoBehaviour<NetworkSCWebSetting>.Instance;
        this.Auth = setting.Auth;
        this.Config = setting.Config;
        this.Parser = setting.Parse;
    }
    
    /// <summary>
    /// The clear step is needed because Dictionary.Add throws on a name that is already present, so
    /// a second call would otherwise fail.
    /// </summary>
    protected virtual void AddHkeyRules()
    {
        this.hkeyRules.Clear();
        this.hkeyRules.Add("Content-Type", () => { return "application/octet-stream"; });
        // A user id that fails IsValidUserId is sent as "-1" instead of the stored value.
        this.hkeyRules.Add("uid", () => { return this.authClass.IsValidUserId(this.authClass.UserId) ? this.authClass.UserId : "-1"; });
        this.hkeyRules.Add("cver", () => { return this.configClass.ClientVersion; });
        this.hkeyRules.Add("device", () => { return this.authClass.DeviceName; });
        this.hkeyRules.Add("User-Agent", () => { return this.authClass.UserAgent; });
        // A null or empty session id is sent as the literal "dummy", so this header always has a
        // value.
        this.hkeyRules.Add("sid", () => { return !String.IsNullOrEmpty(authClass.SessionId) ? this.authClass.SessionId : "dummy"; });
        this.hkeyRules.Add("transfer_id", () => { return this.authClass.TransferId; });
        this.hkeyRules.Add("tkey", () => { return this.authClass.TerminalId; });
        this.hkeyRules.Add("apstage", () => { return this.configClass.Stage; });
    }
    
    /// <summary>
    /// Subclasses add the names of the rules they want sent. Each name needs a matching entry in
    /// hkeyRules.
    /// </summary>
    protected virtual void AddHkeys()
    {
        this.hkeys.Clear();
        this.hkeys.Add("Content-Type");
    }
    
    /// <summary>
    /// Hook called from Init after the parameter lists are cleared and the URL is built. Overrides
    /// queue form fields or build the JSON body here.
    /// </summary>
    protected virtual void AddPost()
    {
    }
	
	/// <summary>
	/// Resets per-request state, builds the base URL and then calls AddPost. For example, a command
	/// with no Protocol of its own and a session id of "a b" gets a URL made of the configured
	/// protocol, the base URL and "?s=a%20b".
	/// </summary>
	protected void Init()
	{
		this.requestForm = new WWWForm();
		this.wwwParam.Clear();
		this.urlParam.Clear();
		
		this.sCWebErrorCode = 0;
	    this.sCWebErrorMessage = String.Empty;
	    
        // The protocol on urlData is used when it is not empty.
        string protocol = !String.IsNullOrEmpty(urlData.Protocol) ? urlData.Protocol : configClass.Protocol;
        // A bridged command uses ApiName as the whole URL, with no protocol, base URL or session
        // id.
        if (urlData.IsBridge)
        {
            this.requestUrl = urlData.ApiName;
        }
        else
        {
            this.requestUrl = protocol + configClass.BaseURL;
            if (urlData.IsUseSeesionId)
            {
                // Uri.EscapeDataString throws on null, so a session id is required here whenever
                // IsUseSeesionId is set.
                this.requestUrl += "?s=" + Uri.EscapeDataString(authClass.SessionId);
            }
        }

        NwLogger.WriteLog("requestUrl: " + requestUrl, true);
		
		Debug.LogWarning("API NAME=" + this.urlData.ApiName);
		
		// Runs after the lists are cleared, so anything queued here reaches Exec.
		AddPost();
		this.status = Status.Init;
	}

    /// <summary>
    /// SCWeb実行エントリー
    /// </summary>
    protected void Exec()
    {
        // With queued URL values, the URL needs matching {0}… placeholders, and any other brace
        // must be doubled, or string.Format throws.
        if (urlParam.Count > 0)
		{
			this.requestUrl = string.Format(this.requestUrl, urlParam.ToArray());
		}
        // Parameters set through the Set...Param methods go into the form.
        foreach (KeyValuePair<string, string> param in wwwParam)
        {
            requestForm.AddField(param.Key, param.Value);
        }
        
        NwLogger.AddLog("requestHeaders...");
        NwLogger.WriteLog(null);
	}

    /// <summary>
    /// Runs Init and then Exec. CreateHTTPRequest must come afterwards, because it reads the form
    /// and the URL that these two build.
    /// </summary>
    public void ExecCmd()
    {
        this.Init();
        this.Exec();
    }
    
    /// <summary>
    /// Resets only the status; parameters, URL and error fields stay as they are until the next
    /// Init.
    /// </summary>
    public void ResetCmd()
    {
        this.status = Status.Init;
    }
	#endregion

    /// <summary>
    /// Picks one of three request shapes and then adds headers from hkeys. Bridged: the body is the
    /// raw UTF-8 JSON. GET with no form fields: the URL alone. Otherwise: the ScwebEncrypter output
    /// of the JSON when json is set, else the form alone. A failure while adding headers is logged
    /// and returned as CreateHttpRequest; exceptions raised while creating the request are not
    /// caught here.
    /// </summary>
    public virtual NetworkSCWebError CreateHTTPRequest(NwSCWebRequestBase request)
    {
        NetworkSCWebError error = NetworkSCWebError.NoError;

        if ( urlData.IsBridge )
        {
            Debug.Log("Send JSON=" + this.json);

            byte[] bytes = Encoding.UTF8.GetBytes(json);
            request.CreateRequest(this.requestUrl, this.requestForm, bytes);
            // Headers go on the request just made: the request side keeps none before it exists.
            request.AddHeader("Content-Type", "application/octet-stream");
            request.AddHeader("Accept-Encoding", "gzip");
        }
        else if (urlData.Method.CompareTo("GET") == 0 && this.requestForm.data.Length == 0)
        {
            request.CreateRequest(this.requestUrl);
        }
        else
        {
            // The key passed depends on IsUsePrivateKey, and the encrypter's output is sent in
            // place of the JSON text.
            if (json != String.Empty)
            {
                Debug.Log("Send JSON with Ecrypter=" + this.json);
                ScwebEncrypter encrypter = new ScwebEncrypter(Encoding.UTF8.GetBytes(json), this.urlData.IsUsePrivateKey ? this.authClass.SharedSecurityKey : String.Empty);
                byte[] bytes = encrypter.Get();

                request.CreateRequest(this.requestUrl, this.requestForm, bytes);
            }
            else
            {
                request.CreateRequest(this.requestUrl, this.requestForm);
            }
        }
        try
        {
            string key;
            // Each name is looked up in hkeyRules and its rule is called now. A missing name
            // throws KeyNotFoundException, which the catch below turns into the returned error.
            foreach (var hkey in this.hkeys)
            {
                key = hkey;
                request.AddHeader(key, this.hkeyRules[key]());
            }
        }
        catch (Exception ex)
        {
            NwLogger.WriteLog("CreateHTTPRequest() error : " + ex.ToString());
            error = NetworkSCWebError.CreateHttpRequest;
        }
        NwLogger.WriteLog(null);
        return error;
    }
    
    private string EncodeUtf8(string src)
    {
        string enc = WWW.EscapeURL(src, Encoding.UTF8);
        string retstr = string.Empty;
        int len = enc.Length;

        for (int i = 0; i < len; ++i)
        {
            if (enc[i] == '%')
            {
                string tmp = enc.Substring(i + 1, 2); //%を除いて2文字
                tmp = tmp.ToUpper();

                retstr = retstr + "%" + tmp;
                // Skips the two hex digits already copied.
                i = i + 2;
            }
            else
            {
                if (enc[i] == '+')
                {
                    retstr += enc[i];
                }
                else
                {
                    string s = Encode(enc[i].ToString());
                    retstr = retstr + s;
                }
            }
        }

        return retstr;
    }

    /// <summary>
    /// Null or empty input returns an empty string; otherwise the result is the EncodeURL output
    /// with spaces turned into '+'.
    /// </summary>
    private string Encode(string text)
    {
        if (text == null) return string.Empty;

        if (text.Length == 0) return string.Empty;

        string ret = EncodeURL(text);
        ret = ret.Replace(" ", "+");

        return ret;

    }

    /// <summary>
    /// Keeps ASCII letters, digits and "-_.~", and writes any other UTF-16 code unit as '%' plus
    /// uppercase hex. For example, '!' (33) becomes "%21". X2 only sets a minimum width, so a code
    /// unit above 0xFF gives more than two digits.
    /// </summary>
    private static string EncodeURL(string value)
    {
        const string unrservedMarks = "-_.~" + "abcdefghijklmnopqrstuvwxyz" + "ABCDEFGHIJKLMNOPQRSTUVWXYZ" + "0123456789";
        StringBuilder strBuilder = new StringBuilder();
        char c;
        foreach (char v in value)
        {
            c = v;
            if (unrservedMarks.IndexOf(c) != -1)
            {
                strBuilder.Append(c);
            }
            else
            {
                strBuilder.Append('%' + String.Format("{0:X2}", (int)c));
            }
        }
        return strBuilder.ToString();
    }

    /// <summary>
    /// Returns the fixed configured key when IsFixedKeyHash is set, otherwise the auth token; both
    /// callers convert it to UTF-8 bytes first.
    /// </summary>
    private string GetHashKey()
    {
        return urlData.IsFixedKeyHash ? configClass.FixedHashKey : authClass.Token;
    }

    private string CreateHash(string str)
    {
        string src = str;
        return CreateHash(Encoding.UTF8.GetBytes(src), Encoding.UTF8.GetBytes(GetHashKey()));
    }

    /// <summary>
    /// Computes HMAC-SHA256 of src under key and writes it as lowercase hex, two characters per
    /// byte, 64 characters in all. For example, byte 0x0A becomes "a" in Convert.ToString and is
    /// padded to "0a".
    /// </summary>
    private string CreateHash(byte[] src, byte[] key)
    {
        HMACSHA256 encryptor = new HMACSHA256(key);
        byte[] bytes = encryptor.ComputeHash(src);
        encryptor.Clear();

        string hash = string.Empty;
        foreach (byte b in bytes)
        {
            hash += Convert.ToString(b, 16).PadLeft(2, '0');
        }
        return hash;
    }

    /// <summary>
    /// Hashes raw bytes with the same key choice that CreateHash(string) uses.
    /// </summary>
    public string CreateResponseHash(byte[] src)
    {
        return CreateHash(src, Encoding.UTF8.GetBytes(GetHashKey()));
    }

    private KeyValuePair<string, string> NewPair(string key, string value)
    {
        return new KeyValuePair<string, string>(key, value);
    }

	/// <summary>
	/// All Set...Param helpers only append to wwwParam; nothing reaches the form until Exec copies
	/// the list.
	/// </summary>
	protected void SetIntParam(string name, int value)
	{
		wwwParam.Add(NewPair(name, value.ToString()));
	}
    protected void SetLongParam(string name, long value)
    {
        wwwParam.Add(NewPair(name, value.ToString()));
    }
    protected void SetStrParam(string name, string value)
	{
		wwwParam.Add(NewPair(name, value));
	}
	protected void SetFloatParam(string name, float value)
	{
		// float.ToString follows the current culture's number format.
		wwwParam.Add(NewPair(name, value.ToString()));
	}
	protected void SetBoolParam(string name, bool value)
	{
		// bool.ToString gives "True" or "False", so lowercasing sends "true" or "false".
		wwwParam.Add(NewPair(name, value.ToString().ToLower()));
	}

	#region Status メソッド
	// Status unified management methods
	public void StartConnect()
	{
		// Entering Connecting also clears any earlier error, so each attempt starts at NoError.
		this.status = Status.Connecting;
		this.errorCode = NetworkSCWebError.NoError;
	}

	/// <summary>
	/// Marks the command done with the given result and leaves errorMessage unchanged.
	/// </summary>
	public void Finish(NetworkSCWebError error)
	{
		this.status = Status.Finished;
		this.errorCode = error;
	}
	
	/// <summary>
	/// Records the code and message without changing the status.
	/// </summary>
	protected void SetError(NetworkSCWebError errorCode, string errorMessage)
	{
		this.errorCode = errorCode;
		this.errorMessage = errorMessage;
	}
	#endregion Status メソッド

	#region Parse メソッド
	/// <summary>
	/// The base versions parse nothing and return the current error code; subclasses override them
	/// to read their response.
	/// </summary>
	public virtual NetworkSCWebError Parse(string resText)
	{
		return this.errorCode;
	}
	
	public virtual NetworkSCWebError Parse(byte[] bytes)
	{
        return this.errorCode;
	}

	/// <summary>
	/// Reads the body as a Result&lt;string&gt;. Its data string becomes ErrorMessage, and resultId
	/// is cast directly to NetworkSCWebError.
	/// </summary>
	public virtual NetworkSCWebError ParseAsError(int resultId, string resText)
    {
        var dat = this.parserClass.ToObject<NwSCWebParseBase.Result<string>>(resText);
        return this._ParseAsError(resultId, dat.data);
	}

    public virtual NetworkSCWebError ParseAsError(int resultId, byte[] bytes)
    {
        var dat = this.parserClass.ToObject<NwSCWebParseBase.Result<string>>(bytes);
        return this._ParseAsError(resultId, dat.data);
	}

    /// <summary>
    /// Both ParseAsError overloads end here, so message, code and the Finished status are always
    /// set together.
    /// </summary>
    private NetworkSCWebError _ParseAsError(int resultId, string errorMessage)
    {
        this.errorMessage = errorMessage;
        this.errorCode = (NetworkSCWebError)resultId;
        this.status = Status.Finished;
        return this.errorCode;
    }

	/// <summary>
	/// The base version always reports ParseError; overrides decide what a result table counts as
	/// success.
	/// </summary>
	protected virtual NetworkSCWebError CheckError(Hashtable result)
	{
		return NetworkSCWebError.ParseError;
	}

    #endregion Parse メソッド

    #region 共通クラス

    /// <summary>
    /// Request fields shared by all commands. SetSCWebData fills all five before serializing, so
    /// subclasses only set their own added fields.
    /// </summary>
    public abstract class NwSCWebData
    {
        public string api_name;
        public string client_version;
        public int device_type;
        public string one_time_token;
        public string resource_version;
    }

    /// <summary>
    /// Response fields shared by all commands; subclasses add their per-API data.
    /// </summary>
    public abstract class NwSCWebResponseData
    {
        public string session_id;
        public int current_unixtime;
        public int device_type;
        public NwSCWebResponseError error;
    }

    /// <summary>
    /// レスポンス内、エラー情報
    /// </summary>
    public class NwSCWebResponseError
    {
        public int code;
        public string message;
    }
    #endregion 共通クラス

    #region ロジックで使う汎用メソッド
    public bool IsInit()
    {
        return status == Status.Init;
    }

    public bool IsFinished()
    {
        return status == Status.Finished;
    }

    public bool IsConnecting()
    {
        return status == Status.Connecting;
    }

    /// <summary>
    /// Queues one field per element. When ignoreOrder is true, names get zero-based brackets; when
    /// false, they get one-based underscores. For example, name "ids" with values {7, 9} gives
    /// ids[0]=7 and ids[1]=9, or ids_1=7 and ids_2=9. An empty array queues nothing.
    /// </summary>
    protected void SetArrayParam<T>(string name, T[] values, bool ignoreOrder = true)
    {
        int length = values.Length;
        if ( ignoreOrder )
        {
            for (int i = 0; i < length; ++i)
            {
                this.wwwParam.Add(this.NewPair(name + "[" + i + "]", values[i].ToString()));
            }
        }
        else
        {
            for (int i = 0; i < length; ++i)
            {
                this.wwwParam.Add(this.NewPair(name + "_" + (i + 1), values[i].ToString()));
            }
        }
    }

    /// <summary>
    /// Copies characters up to, but not including, the first one whose code equals padding. For
    /// example, "abc\0\0x" with the default 0 gives "abc", and text without that character comes
    /// back whole.
    /// </summary>
    protected string RemovePadding(string text, int padding = 0)
    {
        StringBuilder builder = new StringBuilder();
        char c;
        foreach (char v in text)
        {
            c = v;
            if (c != padding)
            {
                builder.Append(c);
            }
            else
            {
                break;
            }
        }
        return builder.ToString();
    }

    /// <summary>
    /// Fills the shared fields and serializes the whole object into json, which CreateHTTPRequest
    /// sends later. For bridged commands, api_name keeps whatever the caller set. A json value left
    /// from an earlier run stays until this method replaces it.
    /// </summary>
    protected string SetSCWebData(NwSCWebData data)
    {
        if (!urlData.IsBridge)
        {
            data.api_name = urlData.ApiName;  
        }
        data.client_version = this.configClass.ClientVersion;
        // Local time of day to the millisecond; for example, 13:05:09.042 gives "130509042".
        data.one_time_token = DateTime.Now.ToString("HHmmssfff");
        data.resource_version = this.configClass.ResourceVersion;
        data.device_type = this.configClass.DeviceType;

        json = LitJson.JsonMapper.ToJson(data);

        return json;
    }

    /// <summary>
    /// A code of 0 maps to NoError; any other server code is cast to the enum as it is.
    /// </summary>
    protected NetworkSCWebError GetErrorCode()
    {
        NetworkSCWebError errorCode = NetworkSCWebError.NoError;
        if (sCWebErrorCode != 0)
        {
            try
            {
                errorCode = (NetworkSCWebError) sCWebErrorCode;
            }
            catch
            {
                errorCode = NetworkSCWebError.OtherError;
            }
        }
        return errorCode;
    }

    /// <summary>
    /// Compresses the UTF-8 bytes as gzip. The gzip stream is closed before ToArray so that the
    /// last block and the trailer are in the buffer, and MemoryStream.ToArray still works after
    /// Close.
    /// </summary>
    private byte[] EncodeGZipData(string jsonData)
    {
        byte[] originalBytes = Encoding.UTF8.GetBytes(jsonData);
        byte[] compressedBytes;

        using (var outStream = new System.IO.MemoryStream())
        {
            using (var tinyStream = new Unity.IO.Compression.GZipStream(outStream, Unity.IO.Compression.CompressionMode.Compress))
            {
                tinyStream.Write(originalBytes, 0, originalBytes.Length);
                tinyStream.Close();
                outStream.Close();

                compressedBytes = outStream.ToArray();
            }
        }

        return compressedBytes;
    }

    /// <summary>
    /// gzip圧縮されていたら、解凍して返す
    /// </summary>
    /// <param name="orgData"></param>
    /// <returns></returns>
    protected string DecodeGZipData(byte[] orgData)
    {
        string decodedString;
        // Chooses a decoder from the first two bytes: 1F 8B is the gzip magic, 78 9C is a zlib
        // header, and anything else is read as plain UTF-8. The array needs at least two bytes, or
        // indexing throws.
        if (orgData[0] == (byte)0x1F && orgData[1] == (byte)0x8B)
        {
            // gzip data
            int bufSize = orgData.Length;
            // Gzip stores the uncompressed length modulo 2^32 in its last four bytes, low byte
            // first. For example, a trailer of 10 00 00 00 gives 16, so a 16-byte buffer is
            // allocated.
            int orgSize = ((orgData[bufSize-1] & 0xff) << 24) | ((orgData[bufSize-2] & 0xff) << 16) | 
                ((orgData[bufSize-3] & 0xff) << 8)  | (orgData[bufSize-4] & 0xff);
            
            byte[] data = new byte[orgSize];
            using (var outStream = new System.IO.MemoryStream(orgData, false))
            {
                using (var tinyStream = new Unity.IO.Compression.GZipStream(outStream, Unity.IO.Compression.CompressionMode.Decompress))
                {
                    int offset = 0;
                    int read;
                    // Read can return fewer bytes than requested, so the loop runs until the
                    // buffer is full or the stream ends.
                    while (offset < orgSize && (read = tinyStream.Read(data, offset, orgSize - offset)) > 0)
                    {
                        offset += read;
                    }
                    tinyStream.Close();
                    outStream.Close();
                }
            }
            decodedString = Encoding.UTF8.GetString(data);
        }
        else if (orgData[0] == (byte)0x78 && orgData[1] == (byte)0x9C)
        {
            // private or local data
            byte[] encryptedBytes = new byte[orgData.Length - 2];
            // The two header bytes are removed because DeflateStream reads raw deflate data
            // without the zlib wrapper.
            Array.Copy(orgData, 2, encryptedBytes, 0, orgData.Length - 2);
            // The inflated output is read whole, whatever its length.
            var data = new System.IO.MemoryStream();
            using (var outStream = new System.IO.MemoryStream(encryptedBytes, false))
            {
                using (var tinyStream = new Unity.IO.Compression.DeflateStream(outStream, Unity.IO.Compression.CompressionMode.Decompress))
                {
                    tinyStream.CopyTo(data);
                    tinyStream.Close();
                    outStream.Close();
                }
            }
            decodedString = Encoding.UTF8.GetString(data.ToArray());
        }
        else
        {
            // normal data
            decodedString = Encoding.UTF8.GetString(orgData);
        }
        return decodedString;
    }

    /// <summary>
    /// Seconds since the Unix epoch in UTC. Convert.ToInt64 rounds the fraction to the nearest
    /// integer, with ties going to the even number.
    /// </summary>
    private string GetTimeStamp()
    {
        return Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds).ToString();
    }

    /// <summary>
    /// Passes the bytes and the key through ScwebDecrypter and parses the result. If the decrypter
    /// returns null, a response holding only an error object with a fixed code and message is
    /// built, so callers still find error.code. Otherwise the JSON must contain error.code as an
    /// int and error.message as a string, or the casts throw. Both paths set the SCWeb error
    /// fields.
    /// </summary>
    protected JsonData GetJsonData(byte[] bytes, string privateKey = "")
    {
        var decrypter = new ScwebDecrypter(bytes, privateKey);
        byte[] decryptedBytes = decrypter.Get();

        if (decryptedBytes == null)
        {
            JsonData result = new JsonData();
            JsonData error = new JsonData();
            error["code"] = -90016;
            error["message"] = "ゲームサーバーでエラーが発生しました";
            result["error"] = error;
            this.sCWebErrorCode = (int)error["code"];
            this.sCWebErrorMessage = (string)error["message"];
            return result;
        }

        NwLogger.AddLog("Decode Json = " + Encoding.UTF8.GetString(decryptedBytes));
        NwLogger.WriteLog(null);

        JsonData jsonData = JsonMapper.ToObject(Encoding.UTF8.GetString(decryptedBytes));
        this.sCWebErrorCode = (int)jsonData["error"]["code"];
        this.sCWebErrorMessage = (string)jsonData["error"]["message"];

        Debug.Log("SCWebError=" + this.sCWebErrorCode + ",SCWebErrorMessage=" + this.sCWebErrorMessage + ", gotData=" + Encoding.UTF8.GetString(decryptedBytes));
        return jsonData;
    }

    /// <summary>
    /// Walks the keys from jd and reports whether the path ends at a non-null value. Any exception
    /// during the walk, such as a missing key or indexing a non-object, counts as absent. With no
    /// keys it only checks jd for null. For example, for {"a":{"b":null}}, "a" gives true and
    /// "a","b" gives false.
    /// </summary>
    protected bool IsContain(JsonData jd, params string[] keys)
    {
        JsonData ret = jd;
        try
        {
            int maxfor = keys.Length;
            for (int i = 0; i < maxfor; i++)
            {
                ret = ret[keys[i]];
            }
        }
        catch
        {
            ret = null;
        }

        return ret != null;
    }

    /// <summary>
    /// Unlike IsContain, this reports only whether the walk threw. A path whose last value is null
    /// still counts as present, while a null partway along makes the next step throw and gives
    /// false.
    /// </summary>
    protected bool IsContainKey(JsonData jd, params string[] keys)
    {
        JsonData ret = jd;
        bool isSuccess = true;

        int maxfor = keys.Length;
        for (int i = 0; i < maxfor; i++)
        {
            try
            {
                ret = ret[keys[i]];
            }
            catch
            {
                isSuccess = false;
                break;
            }
        }
        
        return isSuccess;
    }

    /// <summary>
    /// Each Get helper walks the key path as IsContain does. It leaves the ref target unchanged
    /// when the path is missing or the value can't be converted, and returns whether it wrote the
    /// target. GetStr writes the node's ToString.
    /// </summary>
    protected bool GetStr(ref string outStr, JsonData jd, params string[] keys)
    {
        JsonData jd2 = jd;
        bool isOk = false;
        try
        {
            int maxfor = keys.Length;
            for (int i = 0; i < maxfor; i++)
            {
                jd2 = jd2[keys[i]];
            }
        }
        catch
        {
            jd2 = null;
        }
        if (jd2 != null)
        {
            outStr = jd2.ToString();
            isOk = true;
        }
        return isOk;
    }

    /// <summary>
    /// Takes a LitJson int directly and otherwise parses the node's text. Text of 12 or more
    /// characters that won't parse as an int is written as 0 and reported as success. For example,
    /// 1234567890123 gives 0 and true, while "12.5" fails at length 4, returning false and leaving
    /// outInt unchanged.
    /// </summary>
    protected bool GetInt(ref int outInt, JsonData jd, params string[] keys)
    {
        JsonData jd2 = jd;
        bool isOk = false;
        try
        {
            int maxfor = keys.Length;
            for (int i = 0; i < maxfor; i++)
            {
                jd2 = jd2[keys[i]];
            }
        }
        catch
        {
            jd2 = null;
        }
        int num = 0;
        if (jd2 != null)
        {
            if (jd2.IsInt)
            {
                num = (int)jd2;
                isOk = true;
            }
            else
            {
                isOk = Int32.TryParse(jd2.ToString(), out num);
            }

            if ( !isOk && jd2.ToString().Length >= 12)
            {
                num = 0;
                isOk = true;
            }

            if (isOk)
            {
                outInt = num;
            }
        }
        return isOk;
    }

    protected bool GetLong(ref long outLong, JsonData jd, params string[] keys)
    {
        long num = 0;
        bool isOk = false;
        JsonData jd2 = jd;
        try
        {
            int maxfor = keys.Length;
            for (int i = 0; i < maxfor; i++)
            {
                jd2 = jd2[keys[i]];
            }
        }
        catch
        {
            jd2 = null;
        }
        if (jd2 != null)
        {
            // Parses the node's text, so JSON numbers and numeric strings such as "42" both work,
            // while "1.5" fails.
            isOk = Int64.TryParse(jd2.ToString(), out num);
            if (isOk)
            {
                outLong = num;
            }
        }
        return isOk;
    }

    protected bool GetDouble(ref double outDouble, JsonData jd, params string[] keys)
    {
        double num = 0;
        JsonData jd2 = jd;
        bool isOk = false;
        try
        {
            int maxfor = keys.Length;
            for (int i = 0; i < maxfor; i++)
            {
                jd2 = jd2[keys[i]];
            }
        }
        catch
        {
            jd2 = null;
        }
        if (jd2 != null)
        {
            // Double.TryParse here uses the current culture's number format.
            isOk = Double.TryParse(jd2.ToString(), out num);
            if (isOk)
            {
                outDouble = num;
            }
        }
        return isOk;
    }

    protected bool GetFloat(ref float outFloat, JsonData jd, params string[] keys)
    {
        float num = 0f;
        JsonData jd2 = jd;
        bool isOk = false;
        try
        {
            int maxfor = keys.Length;
            for (int i = 0; i < maxfor; i++)
            {
                jd2 = jd2[keys[i]];
            }
        }
        catch
        {
            jd2 = null;
        }
        if (jd2 != null)
        {
            isOk = Single.TryParse(jd2.ToString(), out num);
            if (isOk)
            {
                outFloat = num;
            }
        }
        return isOk;
    }

    /// <summary>
    /// Accepts a JSON boolean, or a value whose text is exactly "0" or "1", number or string. The
    /// string "true" is rejected.
    /// </summary>
    protected bool GetBool(ref bool outBool, JsonData jd, params string[] keys)
    {
        JsonData jd2 = jd;
        bool isOk = false;
        bool b = false;
        try
        {
            int maxfor = keys.Length;
            for (int i = 0; i < maxfor; i++)
            {
                jd2 = jd2[keys[i]];
            }
        }
        catch
        {
            jd2 = null;
        }
        if (jd2 != null)
        {
            if (jd2.IsBoolean)
            {
                b = (bool)jd2;
                isOk = true;
            }
            if (!isOk)
            {
                if (jd2.ToString() == "0")
                {
                    b = false;
                    isOk = true;
                }
                else if (jd2.ToString() == "1")
                {
                    b = true;
                    isOk = true;
                }
            }
            if (isOk)
            {
                outBool = b;
            }
        }
        return isOk;
    }

    /// <summary>
    /// Copies one player's JSON into peopleDetail. Deck entries are keyed "1", "2", …, and key n
    /// fills array index n-1, so the arrays must already be long enough. Each card's life and power
    /// come from UnitMaster using the values just read, and totalLife and totalPower are their sums
    /// over the deck. A missing deck throws. The avatar block is read only when present, and then
    /// every listed key must be an int.
    /// </summary>
    protected void CopyJsonToPeople(JsonData pd, PeopleDetail peopleDetail)
    {
        GetStr(ref peopleDetail.trnUserId, pd, "trn_user_id");

        string userAccount = "user_account";
        GetInt(ref peopleDetail.lastLoginUnixtime, pd, userAccount, "last_login_unixtime");
        GetStr(ref peopleDetail.lastLoginDatetime, pd, userAccount, "last_login_datetime");
        GetStr(ref peopleDetail.name, pd, userAccount, "name");

        string userLevel = "user_level";
        GetInt(ref peopleDetail.userNextExp, pd, userLevel, "next_exp");
        GetInt(ref peopleDetail.userCurrentExp, pd, userLevel, "current_exp");
        GetInt(ref peopleDetail.userLevel, pd, userLevel, "level");
        GetInt(ref peopleDetail.userPercent, pd, userLevel, "percent");

        int allHp = 0;
        int allPower = 0;
        foreach( KeyValuePair<string, JsonData> json in pd["deck"] )
        {
            // For example, key "3" goes to index 2.
            int i = System.Convert.ToInt32(json.Key) - 1;

            GetInt(ref peopleDetail.mstCardIds[i], json.Value, "mst_card_id");
            GetInt(ref peopleDetail.unitLevel[i], json.Value, "card_level");
            GetInt(ref peopleDetail.reinforceCount[i], json.Value, "reinforce_count");
            GetInt(ref peopleDetail.cardLevelMaxExtend[i], json.Value, "card_level_max_extend");
            GetInt(ref peopleDetail.cardLevelMaxExtendLimit[i], json.Value, "card_level_max_extend_limit");
            GetInt(ref peopleDetail.nextExp[i], json.Value, "next_exp");
            GetInt(ref peopleDetail.unitLevelMax[i], json.Value, "card_level_max");

            var mstCardId = peopleDetail.mstCardIds[i];

            // If a GetInt above failed, the array keeps its earlier value, and that value feeds
            // these lookups.
            peopleDetail.lifes[i] = GameManager.Instance.UnitMaster.GetLife(mstCardId, peopleDetail.unitLevel[i], peopleDetail.reinforceCount[i]);
            peopleDetail.powers[i] = GameManager.Instance.UnitMaster.GetPower(mstCardId, peopleDetail.unitLevel[i], peopleDetail.reinforceCount[i]);
            
            allHp    += peopleDetail.lifes[i];
            allPower += peopleDetail.powers[i];
        }
        peopleDetail.totalLife = allHp;
        peopleDetail.totalPower = allPower;

        GetInt(ref peopleDetail.userDeckId, pd, "user_deck_id");

        if (IsContain(pd, "avatar_part_list"))
        {
            var jsonAvatarPart = pd["avatar_part_list"];
            peopleDetail.avatarParts.gender       = (int)jsonAvatarPart["BASE_GENDER"];
            peopleDetail.avatarParts.faceType     = (int)jsonAvatarPart["BASE_FACE_TYPE"];
            peopleDetail.avatarParts.skinColor    = (int)jsonAvatarPart["BASE_SKIN_COLOR"];
            peopleDetail.avatarParts.faceParts    = (int)jsonAvatarPart["BASE_FACE_PARTS"];
            peopleDetail.avatarParts.eyeColor     = (int)jsonAvatarPart["BASE_EYE_COLOR"];
            peopleDetail.avatarParts.hairType     = (int)jsonAvatarPart["BASE_HAIR_TYPE"];
            peopleDetail.avatarParts.hairColor    = (int)jsonAvatarPart["BASE_HAIR_COLOR"];
            peopleDetail.avatarParts.headStyle    = (int)jsonAvatarPart["STYLE_HEAD"];
            peopleDetail.avatarParts.innerStyle   = (int)jsonAvatarPart["STYLE_INNER"];
            peopleDetail.avatarParts.outerStyle   = (int)jsonAvatarPart["STYLE_OUTER"];
            peopleDetail.avatarParts.bottomsStyle = (int)jsonAvatarPart["STYLE_BOTTOMS"];
            peopleDetail.avatarParts.shoesStyle   = (int)jsonAvatarPart["STYLE_SHOOSE"];
            peopleDetail.avatarParts.headAccessory= (int)jsonAvatarPart["ACCESSORIES_HEAD"];
            peopleDetail.avatarParts.faceAccessory= (int)jsonAvatarPart["ACCESSORIES_FACE"];
            peopleDetail.avatarParts.bodyAccessory= (int)jsonAvatarPart["ACCESSORIES_BODY"];
            peopleDetail.avatarParts.handAccessory= (int)jsonAvatarPart["ACCESSORIES_HAND"];
            peopleDetail.avatarParts.backAccessory= (int)jsonAvatarPart["ACCESSORIES_BACK"];
        }
    }

    /// <summary>
    /// レイド情報のコピー
    /// </summary>
    /// <param name="jsonRaid"></param>
    /// <param name="raidDetail"></param>
    /// <returns></returns>
    protected RaidDetail CopyJsonToRaid(JsonData jsonRaid, RaidDetail raidDetail)
    {
        // Fills raidDetail from three levels: top-level fields, then the "raid" object, then the
        // "raid_level" object. Each missing field keeps its earlier value, and the same object is
        // returned.
        GetInt(ref raidDetail.trnUserId, jsonRaid, "trn_user_id");
        GetInt(ref raidDetail.startUnixtime, jsonRaid, "start_unixtime");
        // The raid id is read as a long, unlike the other numeric fields.
        GetLong(ref raidDetail.trnUserRaidId, jsonRaid, "trn_user_raid_id");
        GetInt(ref raidDetail.mstChapterId, jsonRaid, "mst_chapter_id");
        GetInt(ref raidDetail.questNo, jsonRaid, "quest_no");
        GetInt(ref raidDetail.life, jsonRaid, "life");
        GetInt(ref raidDetail.totalAttackCount, jsonRaid, "total_attack_count");
        GetInt(ref raidDetail.limitUnixtime, jsonRaid, "limit_unixtime");
        GetInt(ref raidDetail.helpFriendEnableFlg, jsonRaid, "help_friend_enable_flg");
        GetInt(ref raidDetail.helpPublicEnableFlg, jsonRaid, "help_public_enable_flg");
        
        GetInt(ref raidDetail.mstRaidId, jsonRaid, "raid", "mst_raid_id");
        GetStr(ref raidDetail.name, jsonRaid, "raid", "name");
        GetInt(ref raidDetail.singleMstQuizWeightId, jsonRaid, "raid", "single_mst_quiz_weight_id");
        GetInt(ref raidDetail.multiMstQuizWeightId, jsonRaid, "raid", "multi_mst_quiz_weight_id");
        GetStr(ref raidDetail.comment, jsonRaid, "raid", "comment");

        GetInt(ref raidDetail.raidLevel, jsonRaid, "raid_level", "raid_level"); 
        GetInt(ref raidDetail.raidLife, jsonRaid, "raid_level", "life");
        GetInt(ref raidDetail.power, jsonRaid, "raid_level", "power");
        GetInt(ref raidDetail.mstEnemyId, jsonRaid, "raid_level", "mst_enemy_id");
        GetInt(ref raidDetail.assetsNo, jsonRaid, "raid_level", "assets_no");
        GetInt(ref raidDetail.element, jsonRaid, "raid_level", "element");
        GetInt(ref raidDetail.species, jsonRaid, "raid_level", "species");
        GetInt(ref raidDetail.size, jsonRaid, "raid_level", "size");
        GetInt(ref raidDetail.mstEnemyActionId, jsonRaid, "raid_level", "mst_enemy_action_id");
                
        return raidDetail;
    }

    /// <summary>
    /// コレクションリワードのコピー
    /// </summary>
    /// <param name="jd"></param>
    /// <returns></returns>
    protected GetRewardList CopyJsonToReward(JsonData jd, GetRewardList reward)
    {
        // Reads the four common fields, then switches on type to fill the one sub-object for that
        // reward. Several cases accept more than one response layout and try the wrapped layout
        // first. LevelMax and unknown types keep only the common fields. Some fallbacks index
        // their path directly and throw when neither layout is present.
        GetInt(ref reward.type, jd, "type");
        GetInt(ref reward.dealIndex, jd, "deal_index");
        GetInt(ref reward.rewardValue, jd, "value");
        GetInt(ref reward.reportTransfer, jd, "report_transfer");

        // Holds the outcome of the nested avatar lookups below, which decides whether the node's
        // own level is tried next.
        bool result = false;

        JsonData pd = new JsonData();
        switch ((CollectionRewardTypeType)reward.type)
        {
            case CollectionRewardTypeType.RealMoney:
                // user_real_money is tried first, then real_money.
                if ( this.IsContain(jd, "params", "user_real_money") )
                {
                    pd = jd["params"]["user_real_money"];
                }
                else
                {
                    pd = jd["params"]["real_money"];
                }
                GetInt(ref reward.realMoneyValue, pd, "value");
                GetInt(ref reward.realMoneyPaid, pd, "paid_value");
                GetInt(ref reward.realMoneyFree, pd, "free_value");
                GetStr(ref reward.realMoneyName, pd, "name");
                GetStr(ref reward.realMoneyUnit, pd, "unit");

                break;
            case CollectionRewardTypeType.GameMoney:
                reward.gameMoney = new UserGameMoneyList();
                // With the user_game_money wrapper, the name fields and the value come from inside
                // it; otherwise they come straight from params. Either way a game_money object is
                // required.
                if ( this.IsContain(jd, "params", "user_game_money") )
                {
                    pd = jd["params"]["user_game_money"];
                }
                else
                {
                    pd = jd["params"];
                }
                GetStr(ref reward.gameMoney.id, pd["game_money"], "mst_game_money_id");
                GetStr(ref reward.gameMoney.name, pd["game_money"], "name");
                GetStr(ref reward.gameMoney.unit, pd["game_money"], "unit");
                GetStr(ref reward.gameMoney.comment, pd["game_money"], "comment");
                GetInt(ref reward.gameMoney.currentValue, pd, "value");

                break;
            case CollectionRewardTypeType.GachaList:
                reward.gachaList = new GachaList();
                
                // Starts from the common value; only the user_lot_ticket_list and user_lot_ticket
                // layouts replace it with their own value field.
                reward.gachaList.currentValue = reward.rewardValue;
                JsonData gd;

                // Tried in this order: user_lot_ticket_list.lot_ticket, lot_ticket, then
                // user_lot_ticket.lot_ticket. The else branch indexes user_lot_ticket.lot_ticket
                // directly.
                if ( this.IsContain(jd, "params", "user_lot_ticket_list", "lot_ticket") )
                {
                    gd = jd["params"]["user_lot_ticket_list"]["lot_ticket"];
                    GetInt(ref reward.gachaList.currentValue, jd, "params", "user_lot_ticket_list", "value");
                }
                else if ( this.IsContain(jd, "params", "lot_ticket") )
                {
                    gd = jd["params"]["lot_ticket"];
                }
                else if ( this.IsContain(jd, "params", "user_lot_ticket", "lot_ticket") )
                {
                    gd = jd["params"]["user_lot_ticket"]["lot_ticket"];
                    GetInt(ref reward.gachaList.currentValue, jd, "params", "user_lot_ticket", "value");
                }
                else
                {
                    gd = jd["params"]["user_lot_ticket"]["lot_ticket"];
                    GetInt(ref reward.gachaList.currentValue, jd, "params", "user_lot_ticket", "value");
                }
                Debug.LogWarning("****** Gacha Ticket Z =" + reward.gachaList.currentValue);
                
                GetInt(ref reward.gachaList.mstLotId, gd, "mst_lot_ticket_id");
                GetStr(ref reward.gachaList.name, gd, "name");
                GetStr(ref reward.gachaList.unit, gd, "unit");
                GetStr(ref reward.gachaList.comment, gd, "comment");
                GetInt(ref reward.gachaList.startUnixtime, gd, "start_unixtime");
                GetInt(ref reward.gachaList.endUnixtime, gd, "end_unixtime");

                break;
            case CollectionRewardTypeType.ActionPoint:
                reward.actionPointList = new UserActionPointList();
                // Both branches read the same keys, and the user_action_point wrapper only moves
                // the root. id and mstActionPointId get the same value.
                if (this.IsContain(jd, "params", "user_action_point"))
                {
                    JsonData apd = jd["params"]["user_action_point"];
                    GetStr(ref reward.actionPointList.id, apd, "action_point", "mst_action_point_id");
                    GetStr(ref reward.actionPointList.mstActionPointId, apd, "action_point", "mst_action_point_id");
                    GetStr(ref reward.actionPointList.name, apd, "action_point", "name");
                    GetStr(ref reward.actionPointList.unit, apd, "action_point", "unit");
                    GetInt(ref reward.actionPointList.lastUpdateUnixtime, apd, "last_update_unixtime");
                    GetInt(ref reward.actionPointList.secondsPerPoint, apd, "seconds_per_point");
                    GetInt(ref reward.actionPointList.currentValue, apd, "value");
                    GetInt(ref reward.actionPointList.valueMax, apd, "value_max");
                }
                else
                {
                    JsonData apd = jd["params"];
                    GetStr(ref reward.actionPointList.id, apd, "action_point", "mst_action_point_id");
                    GetStr(ref reward.actionPointList.mstActionPointId, apd, "action_point", "mst_action_point_id");
                    GetStr(ref reward.actionPointList.name, apd, "action_point", "name");
                    GetStr(ref reward.actionPointList.unit, apd, "action_point", "unit");
                    GetInt(ref reward.actionPointList.lastUpdateUnixtime, apd, "last_update_unixtime");
                    GetInt(ref reward.actionPointList.secondsPerPoint, apd, "seconds_per_point");
                    GetInt(ref reward.actionPointList.currentValue, apd, "value");
                    GetInt(ref reward.actionPointList.valueMax, apd, "value_max");
                }
                break;
            case CollectionRewardTypeType.UnitDetail:
            case CollectionRewardTypeType.SelectUnitCollection:
                // Both unit types take this path. The first branch handles card_add_result or
                // card_grow_result; the other reads a single user_card, or params itself.
                reward.unitDetail = new UnitDetail();
                GetInt(ref reward.unitCount, jd, "unit");

                if (this.IsContain(jd, "params", "card_add_result") || this.IsContain(jd, "params", "card_grow_result"))
                {
                    //u01-412の処理
                    JsonData cd = new JsonData();

                    // The branch that matches sets unitSellFlg. A grow_result under
                    // card_add_result or card_grow_result gives false and uses its user_card node;
                    // a delete_result gives true and uses that node itself.
                    if ( this.IsContain(jd, "params", "card_add_result", "grow_result"))
                    {
                        reward.unitSellFlg = false;

                        cd = jd["params"]["card_add_result"]["grow_result"]["user_card"];
                        
                        GetInt(ref reward.unitDetail.getUnixTime, cd, "get_unixtime");
                        GetInt(ref reward.unitDetail.currentExp, cd, "current_exp");
                        GetInt(ref reward.unitDetail.deleteExpBonus, cd, "delete_exp_bonus");
                        GetInt(ref reward.unitDetail.favoriteFlg, cd, "favorite_flg");
                    }
                    else if( this.IsContain(jd, "params", "card_grow_result", "grow_result"))
                    {
                        reward.unitSellFlg = false;

                        cd = jd["params"]["card_grow_result"]["grow_result"]["user_card"];
                        
                        GetInt(ref reward.unitDetail.getUnixTime, cd, "get_unixtime");
                        GetInt(ref reward.unitDetail.currentExp, cd, "current_exp");
                        GetInt(ref reward.unitDetail.deleteExpBonus, cd, "delete_exp_bonus");
                        GetInt(ref reward.unitDetail.favoriteFlg, cd, "favorite_flg");
                    }
                    else if( this.IsContain(jd, "params", "card_add_result", "delete_result"))
                    {
                        reward.unitSellFlg = true;

                        cd = jd["params"]["card_add_result"]["delete_result"];
                    }
                    
				    // Whichever branch matched, its node must hold a card object.
				    JsonData gcard = cd["card"];
                    GetInt(ref reward.unitDetail.mstUnitId, gcard, "mst_card_id");
                    GetInt(ref reward.unitDetail.level, gcard, "card_level");
                    GetInt(ref reward.unitDetail.levelMax, gcard, "card_level_max");
                    GetInt(ref reward.unitDetail.reinforceCount, gcard, "reinforce_count");
                    GetInt(ref reward.unitDetail.nextExp, gcard, "next_exp");
                   GetInt(ref reward.unitDetail.life, gcard, "life");
                   GetInt(ref reward.unitDetail.power, gcard, "power");
                   GetInt(ref reward.unitDetail.unitRare, gcard, "card_rare");
                   GetStr(ref reward.unitDetail.name, gcard, "name");
                   GetStr(ref reward.unitDetail.comment, gcard, "comment");
                    GetInt(ref reward.unitDetail.element, gcard, "element");
                    GetInt(ref reward.unitDetail.unitLevelType, gcard, "card_level_type");
                    // isExtend only feeds the log line below.
                    bool isExtend = GetInt(ref reward.unitDetail.cardLevelMaxExtend, gcard, "card_level_max_extend");
                    GetInt(ref reward.unitDetail.cardLevelMaxExtendLimit, gcard, "card_level_max_extend_limit");

                    UnityEngine.Debug.LogWarning("----- test card_level_max_extend = " + isExtend + ", " + reward.unitDetail.cardLevelMaxExtend);
                    
				    // first_flg is read from card_add_result even when the grow data came from
				    // card_grow_result.
				    GetBool(ref reward.unitDetail.firstFlg, jd, "params", "card_add_result", "first_flg");

                    bool isGrow = false;
                    JsonData upd = new JsonData();
                    // Growth deltas come from the params under whichever grow_result exists;
                    // without one, they keep their earlier values.
                    if (this.IsContain(jd, "params", "card_add_result", "grow_result", "params"))
                    {
                        upd = jd["params"]["card_add_result"]["grow_result"]["params"];
                        isGrow = true;
                    }
                    else if (this.IsContain(jd, "params", "card_grow_result", "grow_result", "params"))
                    {
                        upd = jd["params"]["card_grow_result"]["grow_result"]["params"];
                        isGrow = true;
                    }
                    if (isGrow)
                    {
                        GetBool(ref reward.unitDetail.newFlg, upd, "new_flg");
                        GetInt(ref reward.unitDetail.addCurrentExp, upd, "add_current_exp");
                        GetInt(ref reward.unitDetail.addUnitLevel, upd, "add_card_level");
                        GetInt(ref reward.unitDetail.addReinforceCount, upd, "add_reinforce_count");
                        GetInt(ref reward.unitDetail.addLife, upd, "add_life");
                        GetInt(ref reward.unitDetail.addPower, upd, "add_power");
                    }
				    
				    // Nested rewards are parsed by calling this method recursively, one
				    // GetRewardList for each entry.
				    reward.unitSellRewardList = new List<GetRewardList>();
				    if (this.IsContain(jd, "params", "card_add_result", "get_results"))
				    {
				        foreach (JsonData gr in jd["params"]["card_add_result"]["get_results"])
				        {
				            GetRewardList cr = new GetRewardList();
				            cr = CopyJsonToReward(gr, cr);
				            reward.unitSellRewardList.Add(cr);
				        }
				    }

                    // Avatar results and card reward results go into the same avatarItemList,
                    // avatar results first.
                    reward.avatarItemList = new List<GetRewardList>();
                    if (this.IsContain(jd, "params", "card_add_result", "avatar_get_results"))
                    {
                        foreach (KeyValuePair<string, JsonData> gr in jd["params"]["card_add_result"]["avatar_get_results"])
                        {
                            GetRewardList cr = new GetRewardList();
                            cr = CopyJsonToReward(gr.Value, cr);

                            // A reportTransfer of 1 on any nested reward sets the parent's value
                            // to 1, and nothing here sets it back to 0.
                            if (cr.reportTransfer == 1)
                            {
                                reward.reportTransfer = 1;
                            }

                            reward.avatarItemList.Add(cr);
                        }
                    }
                    if (this.IsContain(jd, "params", "card_add_result", "card_reward_get_results"))
                    {
                        foreach (KeyValuePair<string, JsonData> gr in jd["params"]["card_add_result"]["card_reward_get_results"])
                       {
                           GetRewardList cr = new GetRewardList();
                           cr = CopyJsonToReward(gr.Value, cr);

                           if ( cr.reportTransfer == 1 )
                           {
                               // 通報
                               reward.reportTransfer = 1;
                           }

                            reward.avatarItemList.Add(cr);
                        }
                    }
                }
                else
                {
                    // Single-card layout: the user_card wrapper when present, else params.
                    if (this.IsContain(jd, "params", "user_card"))
                    {
                        pd = jd["params"]["user_card"];
                    }
                    else
                    {
                        pd = jd["params"];
                    }
                    GetInt(ref reward.unitDetail.getUnixTime, pd, "get_unixtime");
                    GetInt(ref reward.unitDetail.currentExp, pd, "current_exp");
                    GetInt(ref reward.unitDetail.deleteExpBonus, pd, "delete_exp_bonus");
                    GetInt(ref reward.unitDetail.favoriteFlg, pd, "favorite_flg");
				    
				    JsonData card = pd["card"];
                    GetInt(ref reward.unitDetail.mstUnitId, card, "mst_card_id");
                    GetInt(ref reward.unitDetail.level, card, "card_level");
                    GetInt(ref reward.unitDetail.levelMax, card, "card_level_max");
                    GetInt(ref reward.unitDetail.reinforceCount, card, "reinforce_count");
                    GetInt(ref reward.unitDetail.nextExp, card, "next_exp");
                   GetInt(ref reward.unitDetail.life, card, "life");
                   GetInt(ref reward.unitDetail.power, card, "power");
                   GetInt(ref reward.unitDetail.unitRare, card, "card_rare");
                   GetStr(ref reward.unitDetail.name, card, "name");
                   GetStr(ref reward.unitDetail.comment, card, "comment");
                    GetInt(ref reward.unitDetail.element, card, "element");
                    GetInt(ref reward.unitDetail.unitLevelType, card, "card_level_type");
				    
				    // Here first_flg is read directly under params.
				    GetBool(ref reward.unitDetail.firstFlg, jd, "params", "first_flg");

                    // Both branches set avatarItemList, so it is non-null after a unit reward;
                    // unitSellRewardList is set only in the first branch.
                    reward.avatarItemList = new List<GetRewardList>();
                    if (this.IsContain(jd, "params", "card_add_result", "avatar_get_results"))
                    {
                        foreach (JsonData gr in (IDictionary)jd["params"]["card_add_result"]["avatar_get_results"])
                        {
                            GetRewardList cr = new GetRewardList();
                            cr = CopyJsonToReward(gr, cr);
                            reward.avatarItemList.Add(cr);
                        }
                    }
                }
				break;

            case CollectionRewardTypeType.LevelMax:
                break;
            case CollectionRewardTypeType.SupplyList:
                reward.supply = new SupplyList();

                // The user_supply wrapper holds both supply and value; otherwise both sit directly
                // under params.
                if (this.IsContain(jd, "params", "user_supply"))
                {
                    JsonData sd = jd["params"]["user_supply"]["supply"];
                    GetInt(ref reward.supply.id, sd, "mst_supply_id");
                    GetStr(ref reward.supply.name, sd, "name");
                    GetStr(ref reward.supply.comment, sd, "comment");
                    GetStr(ref reward.supply.imageId, sd, "image_id");
                    GetInt(ref reward.supply.startUnixtime, sd, "start_unixtime");
                    GetInt(ref reward.supply.endUnixtime, sd, "end_unixtime");
                    GetInt(ref reward.supply.currentValue, jd, "params", "user_supply", "value");
                }
                else
                {
                    JsonData sd = jd["params"]["supply"];
                    GetInt(ref reward.supply.id, sd, "mst_supply_id");
                    GetStr(ref reward.supply.name, sd, "name");
                    GetStr(ref reward.supply.comment, sd, "comment");
                    GetStr(ref reward.supply.imageId, sd, "image_id");
                    GetInt(ref reward.supply.startUnixtime, sd, "start_unixtime");
                    GetInt(ref reward.supply.endUnixtime, sd, "end_unixtime");
                    GetInt(ref reward.supply.currentValue, jd, "params", "value");
                }
                break;
            case CollectionRewardTypeType.Ranking:
                reward.ranking = new EnableRankingList();
                JsonData rd = new JsonData();
                // ranking_add_score_result is preferred. The ranking object and the score fields
                // then both come from the chosen node.
                if (this.IsContain(jd, "params", "ranking_add_score_result"))
                {
                    rd = jd["params"]["ranking_add_score_result"];
                }
                else
                {
                    rd = jd["params"];
                }
                JsonData rankingData = rd["ranking"];
                GetInt(ref reward.ranking.rankingId, rankingData, "mst_ranking_id");
                GetInt(ref reward.ranking.rankingType, rankingData, "ranking_type");
                GetStr(ref reward.ranking.name, rankingData, "name");
                GetStr(ref reward.ranking.comment, rankingData, "comment");
                GetStr(ref reward.ranking.scoreName, rankingData, "score_name");
                GetStr(ref reward.ranking.scoreUnit, rankingData, "score_unit");
                GetInt(ref reward.ranking.totalFlg, rankingData, "total_flg");
                GetInt(ref reward.ranking.startUnixtime, rankingData, "start_unixtime");
                GetInt(ref reward.ranking.endUnixtime, rankingData, "end_unixtime");

                GetInt(ref reward.ranking.totalScore, rd, "total_score");
                GetInt(ref reward.ranking.rankingInterval, rd, "ranking_interval");

                break;
            case CollectionRewardTypeType.AvatarStyle:
				reward.avatarItem = new AvatarItem();
				JsonData as2 = new JsonData();

				// A top-level "1" key decides where report_transfer is read.
				if ( IsContain(jd, "1") )
				{
					GetInt(ref reward.reportTransfer, jd, "1", "report_transfer");  // apstage=30
				}
				else
				{
					GetInt(ref reward.reportTransfer, jd, "report_transfer");  // apstage=31
				}

				// The node is searched in this order: params.avatar_style; the "1" entry of
				// avatar_get_results, narrowed to user_avatar_style or params.avatar_style when
				// present; params.user_avatar_style; then avatar_style_add_result, indexed without
				// a check.
				if (IsContain(jd, "params", "avatar_style"))
				{
					as2 = jd["params"]["avatar_style"];
				}
				else if (IsContain(jd, "params", "avatar_get_results"))
				{
					as2 = jd["params"]["avatar_get_results"]["1"];
					if (IsContain(jd, "params", "avatar_get_results", "1", "user_avatar_style"))
					{
						as2 = as2["user_avatar_style"];
					}
					else if (IsContain(jd, "params", "avatar_get_results", "1", "params", "avatar_style"))
					{
						as2 = as2["params"]["avatar_style"];
					}
				}
				else if (IsContain(jd, "params", "user_avatar_style"))
				{
					as2 = jd["params"]["user_avatar_style"];
				}
				else
				{
					as2 = jd["params"]["avatar_style_add_result"];
					if (IsContain(jd, "params", "avatar_style_add_result", "user_avatar_style"))
					{
						as2 = as2["user_avatar_style"];
					}
				}
				GetInt(ref reward.avatarItem.orderNo, as2, "order_no");
				GetInt(ref reward.avatarItem.itemId, as2, "mst_avatar_style_id");
				GetInt(ref reward.avatarItem.discoverUserId, as2, "discoverer_trn_user_id");
				GetStr(ref reward.avatarItem.discoverTime, as2, "discoverer_get_microtime");
				GetInt(ref reward.avatarItem.favoriteFlg, as2, "favorite_flg");

				// Each of these fields is looked for first in a nested avatar_style object, then
				// at the node's own level.
				result = GetInt(ref reward.avatarItem.mainPosition, as2, "avatar_style", "main_position");
				if ( !result )
				{
				    GetInt(ref reward.avatarItem.mainPosition, as2, "main_position");
				}

				result = GetInt(ref reward.avatarItem.gender, as2, "avatar_style", "gender");
				if ( !result )
				{
				    GetInt(ref reward.avatarItem.gender, as2, "gender");
				}

				result = GetInt(ref reward.avatarItem.unisexFlg, as2, "avatar_style", "unisex_flg");
				if ( !result )
				{
				    GetInt(ref reward.avatarItem.unisexFlg, as2, "unisex_flg");
				}

				result = GetInt(ref reward.avatarItem.avatarRare, as2, "avatar_style", "avatar_style_rare");
				if ( !result )
				{
				    GetInt(ref reward.avatarItem.avatarRare, as2, "avatar_style_rare");
				}

				result = GetStr(ref reward.avatarItem.name, as2, "avatar_style", "name");
				if ( !result )
				{
				    GetStr(ref reward.avatarItem.name, as2, "name");
				}
                break;
            case CollectionRewardTypeType.AvatarAccessory:
				reward.avatarItem = new AvatarItem();
				JsonData aa2 = new JsonData();

				if ( IsContain(jd, "1") )
				{
					GetInt(ref reward.reportTransfer, jd, "1", "report_transfer");  // apstage=30
				}
				else
				{
					GetInt(ref reward.reportTransfer, jd, "report_transfer");  // apstage=31
				}

				// Uses the same search as the style case with accessory names, plus a last
				// fallback to element 0 of avatar_accessory_add_result.
				if (IsContain(jd, "params", "avatar_accessory"))
				{
					aa2 = jd["params"]["avatar_accessory"];
				}
				else if (IsContain(jd, "params", "avatar_get_results"))
				{
					aa2 = jd["params"]["avatar_get_results"]["1"];
					if (IsContain(jd, "params", "avatar_get_results", "1", "user_avatar_accessory"))
					{
						aa2 = aa2["user_avatar_accessory"];
					}
					else if (IsContain(jd, "params", "avatar_get_results", "1", "params", "avatar_accessory"))
					{
						aa2 = aa2["params"]["avatar_accessory"];
					}
				}
                else if (IsContain(jd, "params", "user_avatar_accessory"))
				{
					aa2 = jd["params"]["user_avatar_accessory"];
				}
				else
				{
					aa2 = jd["params"]["avatar_accessory_add_result"];
					if (IsContain(jd, "params", "avatar_accessory_add_result", "user_avatar_accessory"))
					{
						aa2 = aa2["user_avatar_accessory"];
					}
					else
					{
						aa2 = jd["params"]["avatar_accessory_add_result"][0]["user_avatar_accessory"];
					}
				}
				GetInt(ref reward.avatarItem.orderNo, aa2, "order_no");
				GetInt(ref reward.avatarItem.itemId, aa2, "mst_avatar_accessory_id");
				GetInt(ref reward.avatarItem.discoverUserId, aa2, "discoverer_trn_user_id");
				GetStr(ref reward.avatarItem.discoverTime, aa2, "discoverer_get_microtime");
				GetInt(ref reward.avatarItem.favoriteFlg, aa2, "favorite_flg");

				// Each field is looked for first in a nested avatar_accessory object, then at the
				// node's own level.
				result = GetInt(ref reward.avatarItem.mainPosition, aa2, "avatar_accessory", "main_position");
				if ( !result )
				{
				    GetInt(ref reward.avatarItem.mainPosition, aa2, "main_position");
				}

				result = GetInt(ref reward.avatarItem.gender, aa2, "avatar_accessory", "gender");
				if ( !result )
				{
				    GetInt(ref reward.avatarItem.gender, aa2, "gender");
				}

				result = GetInt(ref reward.avatarItem.unisexFlg, aa2, "avatar_accessory", "unisex_flg");
				if ( !result )
				{
				    GetInt(ref reward.avatarItem.unisexFlg, aa2, "unisex_flg");
				}

				result = GetInt(ref reward.avatarItem.avatarRare, aa2, "avatar_accessory", "avatar_accessory_rare");
				if ( !result )
				{
				    GetInt(ref reward.avatarItem.avatarRare, aa2, "avatar_accessory_rare");
				}

				result = GetStr(ref reward.avatarItem.name, aa2, "avatar_accessory", "name");
				if ( !result )
				{
				    GetStr(ref reward.avatarItem.name, aa2, "name");
				}
                break;
            case CollectionRewardTypeType.UserAvatarInventory:
                // A new SupplyList replaces any earlier one, although only the inventory counts
                // are read.
                reward.supply = new SupplyList();
              
                GetInt(ref reward.userAvatarInventoryExtendCount, jd, "params", "user_avatar_inventory_extend_count");
                GetInt(ref reward.userAvatarInventoryExtendCountLimit, jd, "params", "user_avatar_inventory_extend_count_limit");
                GetInt(ref reward.userAvatarInventory, jd, "params", "user_avatar_inventory");
                break;
            case CollectionRewardTypeType.UserFacility:
            {
                JsonData facilityData = new JsonData();
                // A user_facility wrapper is preferred, then params itself. With no params, every
                // field below keeps its previous value.
                if(IsContain(jd, "params", "user_facility"))
                {
                    facilityData = jd["params"]["user_facility"];
                }
                else if(IsContain(jd, "params"))
                {
                    facilityData = jd["params"];
                }
                GetInt(ref reward.facilityUserId, facilityData, "trn_user_id");
                GetInt(ref reward.mstFacilityId, facilityData, "mst_facility_id");
                GetInt(ref reward.facilityLevel, facilityData, "level");
                GetInt(ref reward.facilityLastUpdateUnixTime, facilityData, "last_update_unixtime");
            }
            break;
            case CollectionRewardTypeType.Booster:
                reward.boosterList = new BoosterList();

                // Same pattern as the ticket case: the common value is the default, and the
                // user_booster layout replaces it.
                reward.boosterList.currentValue = reward.rewardValue;
                JsonData bd;

                // The else branch indexes user_booster.booster directly, as the first branch does.
                if ( this.IsContain(jd, "params", "user_booster", "booster") )
                {
                    bd = jd["params"]["user_booster"]["booster"];
                    GetInt(ref reward.boosterList.currentValue, jd, "params", "user_booster", "value");
                }
                else if ( this.IsContain(jd, "params", "booster") )
                {
                    bd = jd["params"]["booster"];
                }
                else
                {
                    bd = jd["params"]["user_booster"]["booster"];
                    GetInt(ref reward.boosterList.currentValue, jd, "params", "user_booster", "value");
                }
                
                GetInt(ref reward.boosterList.mstBoosterId, bd, "mst_booster_id");
                GetStr(ref reward.boosterList.name, bd, "name");
                GetStr(ref reward.boosterList.unit, bd, "unit");
                GetStr(ref reward.boosterList.comment, bd, "comment");
                GetInt(ref reward.boosterList.limitSec, bd, "limit_sec");
                GetInt(ref reward.boosterList.startUnixtime, bd, "start_unixtime");
                GetInt(ref reward.boosterList.endUnixtime, bd, "end_unixtime");

                break;

            default:
                break;
        }
        return reward;
    }
    #endregion ロジックで使う汎用メソッド
}
