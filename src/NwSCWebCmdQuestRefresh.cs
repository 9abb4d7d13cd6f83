/*
 * Sends a quest refresh request with no arguments and, on NoError, hands the response's data node
 * to GetQuestData. The constructor fixes the endpoint, and AddHkeys empties hkeys. AddPost
 * serializes an InParam whose ApiParam declares no fields. Parse decodes the bytes with the shared
 * security key, then calls SetError and returns the code whatever the outcome.
 */
using LitJson;
using Circle.Common.SCWeb;
using Circle.Data;
public class NwSCWebCmdQuestRefresh : NwSCWebCmdQuestRefreshBase
{
    protected NwSCWebCmdQuestRefresh.InParam inParam;

    #region 定数
    //URL情報
    private readonly string apiUrl   = "/verified/quest/refresh";
    #endregion

    //-------------------------------------------------------------
    public NwSCWebCmdQuestRefresh()
    {
        urlData = new UrlData(apiUrl, false, true, true, false);
    }
    //-------------------------------------------------------------
    protected override void AddHkeys()
    {
        hkeys.Clear();
    }
    //-------------------------------------------------------------
    protected override void AddPost()
    {
        //----------
        //リクエスト情報
        this.inParam = new NwSCWebCmdQuestRefresh.InParam();
        // ApiParam has no fields, so the request carries no quest arguments.
        this.inParam.api_param = new NwSCWebCmdQuestRefresh.ApiParam();

        //Jsonデータ作成
        json = this.SetSCWebData(this.inParam);
    }
    //------------------------------------------
    public override NetworkSCWebError Parse(byte[] bytes)
    {
        JsonData jsonData = this.GetJsonData(bytes, authClass.SharedSecurityKey);

        //エラーコードによる分岐
        if ((NetworkSCWebError)SCWebErrorCode == NetworkSCWebError.NoError)
        {
            GameData data = GameManager.Instance.GameData;
            //--- 正常処理 ---//
            JsonData recvData = jsonData["data"];

            // Only a NoError response reaches GetQuestData; any other code leaves quest data
            // unchanged.
            GetQuestData(recvData);

        }

        SetError((NetworkSCWebError)SCWebErrorCode, SCWebErrorMessage);
        return (NetworkSCWebError)SCWebErrorCode;
    }

    public class InParam : NwSCWebData
    {
        public ApiParam api_param;
    }

    public class ApiParam
    {
    }
}
