/*
 * Sends a raid help request that notifies many users. It builds an empty parameter body and, on
 * success, copies the returned user_raid into GameData.raidHelpResult. That is the same slot the
 * single and friend help commands write. Parse updates game state only when the server reports no
 * error, then records and returns the server code.
 */
using Circle.Common.SCWeb;
using Circle.Data;
using LitJson;
using UnityEngine;

/// <summary>
/// レイド救援依頼(通知して複数件報酬付与)
/// </summary>
public class NwSCWebCmdRaidHelpAll : NwSCWebCmdBase
{
    /// <summary>
    /// 入力情報
    /// </summary>
    protected InParam inParam;

    /// <summary>
    /// 送信するURL情報作成
    /// </summary>
    public NwSCWebCmdRaidHelpAll()
    {
        urlData = new UrlData("/verified/raid/help/all/send", false, true, true, false);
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
        // The parameter object is empty, so only NwSCWebData's own content reaches the server.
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
        // On any server error the shared raid result is left unchanged.
        if (SCWebErrorCode == (int)NetworkSCWebError.NoError)
        {
            GameData sData = GameManager.Instance.GameData;
            JsonData data = resultJson["data"];
            // Without a user_raid key nothing is copied, and the old raidHelpResult survives, even
            // after a successful call.
            if (IsContain(data, new string[] { "user_raid" }))
            {
                CopyJsonToRaid(data["user_raid"], sData.raidHelpResult);
            }
        }
        // エラーコードの共通セット
        SetError((NetworkSCWebError)SCWebErrorCode, SCWebErrorMessage);
        // This log runs on every reply, so it also prints NoError for successful calls.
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
