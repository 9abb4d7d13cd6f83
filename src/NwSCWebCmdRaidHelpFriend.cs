/*
 * Sends a raid help request aimed at friends, with an empty parameter body. After a successful
 * reply it copies the returned user_raid into GameData.raidHelpResult, the same slot the other
 * help commands fill. The result therefore belongs to whichever help call succeeded last. Parse
 * returns the server code unchanged.
 */
using Circle.Common.SCWeb;
using Circle.Data;
using LitJson;
using UnityEngine;

/// <summary>
/// フレンドレイド救援依頼(通知して複数件報酬付与)
/// </summary>
public class NwSCWebCmdRaidHelpFriend : NwSCWebCmdBase
{
    /// <summary>
    /// 入力情報
    /// </summary>
    protected InParam inParam;

    /// <summary>
    /// 送信するURL情報作成
    /// </summary>
    public NwSCWebCmdRaidHelpFriend()
    {
        urlData = new UrlData("/verified/raid/help/friend/send", false, true, true, false);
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
        // No request values exist, so the POST body is only the base NwSCWebData content.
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
        // The game data is changed only when the server code is NoError.
        if (SCWebErrorCode == (int)NetworkSCWebError.NoError)
        {
            GameData sData = GameManager.Instance.GameData;
            JsonData data = resultJson["data"];
            // An absent user_raid key leaves raidHelpResult holding the value from an earlier
            // call.
            if (IsContain(data, new string[] { "user_raid" }))
            {
                CopyJsonToRaid(data["user_raid"], sData.raidHelpResult);
            }
        }
        // エラーコードの共通セット
        SetError((NetworkSCWebError)SCWebErrorCode, SCWebErrorMessage);
        // This logs for every reply, not only for failures.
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
