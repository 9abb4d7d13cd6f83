/*
 * Sends a single raid help request with an empty parameter object. On success it copies the
 * returned user_raid into the shared GameData.raidHelpResult. AddPost builds the empty body, and
 * Parse decodes the reply and writes the game state only when the server reports no error. It then
 * returns the server code, so callers check the return value and read the result from GameManager.
 */
using Circle.Common.SCWeb;
using Circle.Data;
using LitJson;
using UnityEngine;

/// <summary>
/// レイド救援依頼(通知して一件報酬付与)
/// </summary>
public class NwSCWebCmdRaidHelp : NwSCWebCmdBase
{
    /// <summary>
    /// 入力情報
    /// </summary>
    protected InParam inParam;

    /// <summary>
    /// 送信するURL情報作成
    /// </summary>
    public NwSCWebCmdRaidHelp()
    {
        urlData = new UrlData("/verified/raid/help/send", false, true, true, false);
    }

    /// <summary>
    /// 付加HTTPヘッダの作成
    /// </summary>
    protected override void AddHkeys()
    {
        hkeys.Clear();
    }

    /// <summary>
    /// 送信するPOSTデータの作成
    /// </summary>
    protected override void AddPost()
    {
        inParam = new InParam();
        inParam.api_param = new ApiParam();
        // ApiParam has no fields, so the body carries only what NwSCWebData itself serializes.
        json = SetSCWebData(inParam);
    }

    /// <summary>
    /// 受信電文解析
    /// </summary>
    /// <param name="bytes">パース対象データ</param>
    /// <returns>解析エラーコード</returns>
    public override NetworkSCWebError Parse(byte[] bytes)
    {
        // JSONデータの取得
        JsonData resultJson = GetJsonData(bytes, authClass.SharedSecurityKey);
        // Game data is touched only on success, so a failed request leaves raidHelpResult as it
        // was.
        if (SCWebErrorCode == (int)NetworkSCWebError.NoError)
        {
            GameData sData = GameManager.Instance.GameData;
            JsonData data = resultJson["data"];
            // user_raid is optional. When it is absent, the previous raidHelpResult stays in
            // place.
            if (IsContain(data, new string[] { "user_raid" }))
            {
                CopyJsonToRaid(data["user_raid"], sData.raidHelpResult);
            }
        }
        // エラーコードの共通セット
        SetError((NetworkSCWebError)SCWebErrorCode, SCWebErrorMessage);
        // This logs on every reply, including successful ones with NoError.
        Debug.Log("ERROR CODE=" + SCWebErrorCode + ",MESSAGE=" + SCWebErrorMessage);
        return (NetworkSCWebError)SCWebErrorCode;
    }

    /// <summary>
    /// 入力情報
    /// </summary>
    public class InParam : NwSCWebData
    {
        /// <summary>
        /// APIパラメータ
        /// </summary>
        public ApiParam api_param;
    }

    /// <summary>
    /// APIパラメータ
    /// </summary>
    public class ApiParam
    {
    }
}
