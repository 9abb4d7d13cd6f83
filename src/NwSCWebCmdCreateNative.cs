/*
 * Opens a session. The command posts the device UUID, native token and device type as plain JSON
 * to a bridge URL. Parse reads the shared security key and native session id from the gzip-encoded
 * reply into the auth object. The other commands in this document pass that key to GetJsonData. A
 * reply without a readable error object counts as success.
 */
using UnityEngine;
using LitJson;
using VELBEVEX.Network;
using Circle.Common.SCWeb;

// 共通認証互換通信
// セッションID発行
public class NwDataCreateNative
{
    /// <summary>
    /// App認証共有秘密鍵
    /// </summary>
    public string sharedSecurityKey;
    /// <summary>
    /// Webセッション
    /// </summary>
    public string nativeSessionId;
}

public class NwCmdCreateNative : NwSCWebCmdBase
{
    // Request
    protected InParam inParam;
    string nativeToken;
    string uuid;

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="bridgeUrl">短縮URLのトークン部分</param>
    public NwCmdCreateNative(string bridgeUrl, string nativeToken, string uuid)
    {
        urlData = new UrlData(bridgeUrl, true, false, false, false);
        // The URL's protocol is replaced with the config's ProtocolBridge value.
        urlData.Protocol = configClass.ProtocolBridge;
        this.nativeToken = nativeToken;
        this.uuid = uuid;
        this.uuid = uuid;
    }

    /// <summary>
    /// Responseのdataの中身
    /// </summary>
    public NwDataCreateNative Data { get; private set; }
    #region 送信HTTPヘッダ
    protected override void AddHkeys()
    {
        hkeys.Clear();
    }
    #endregion

    #region 送信Json生成
    protected override void AddPost()
    {
        inParam = new InParam();

        inParam.UUID = uuid;
        inParam.nativeToken = nativeToken;
        inParam.deviceType = configClass.DeviceType;
        // The body is serialized directly with JsonMapper, unlike the other commands here, which
        // build their body with SetSCWebData.
        json = JsonMapper.ToJson(inParam);
        Debug.Log("json=" + json);
    }
    #endregion

    #region Responseの処理
    /// <summary>
    /// Json解析
    /// Responseが帰ってきたら実行
    /// </summary>
    /// <param name="bytes"></param>
    /// <returns></returns>
    public override NetworkSCWebError Parse(byte[] bytes)
    {

        string json = DecodeGZipData(bytes);
        //実際のテキスト
        Debug.Log("NwCmdCreateNative Parse length=" + json.Length);

        OutParam parse = new OutParam();
        // Malformed JSON throws here, outside the try below.
        JsonData response = JsonMapper.ToObject(json);
        try
        {
            sCWebErrorCode = (int)response["error"]["code"];
            sCWebErrorMessage = (string)response["error"]["message"];
        }
        catch
        {
            // A missing error object or a code that isn't an int ends up here and is treated as
            // success with an empty message.
            sCWebErrorCode = 0;
            sCWebErrorMessage = string.Empty;
        }

        parse.data = new NwDataCreateNative();
        // On success, both values are read from the top level of the reply, not from a data
        // object.
        if (SCWebErrorCode == 0)
        {
            parse.data.sharedSecurityKey = (string)response["sharedSecurityKey"];
            parse.data.nativeSessionId = (string)response["nativeSessionId"];
        }

        // On a non-zero code both fields are still null, so the auth object's key and session id
        // are overwritten with null.
        authClass.SharedSecurityKey = parse.data.sharedSecurityKey;
        authClass.NativeSessionId = parse.data.nativeSessionId;
        // Result writes a log marker and returns whatever GetErrorCode gives.
        return Result(parse);
    }

    NetworkSCWebError Result(OutParam result)
    {
        NwLogger.WriteLog("==== Result ====", false);
        return GetErrorCode();
    }
    #endregion

    #region 送信パラメータCLASS
    public class InParam
    {
        public string UUID;             // 端末一意UDID
        public string nativeToken;      // ネイティブトークン
        public int deviceType;          // 端末種別

    }
    #endregion

    #region 受信パラメータCLASS(ラッパー)
    /// <summary>
    /// レスポンスパラメータ
    /// </summary>
    public class OutParam
    {
        public NwDataCreateNative data;//本来の中身
    }
    #endregion
}
