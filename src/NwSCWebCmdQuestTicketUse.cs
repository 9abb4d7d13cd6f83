/*
 * Sends the open-ticket use request to "/verified/quest/open_ticket/use" with an empty API
 * parameter object and no header keys. AddHkeys and AddPost prepare the request, and Parse handles
 * the reply bytes, rebuilding quest state from the response's "data" object through GetQuestData
 * when the error code is zero.
 */
using UnityEngine;
using Circle.Common;
using Circle.Common.SCWeb;
using Circle.Data;
using JsonData = LitJson.JsonData;
    

public class NwSCWebCmdQuestTicketUse : NwSCWebCmdQuestRefreshBase
{
    #region に渡すプロパティ
    // APIの引数つきURL
    private readonly string apiUrl = "/verified/quest/open_ticket/use";
    #endregion

    #region ローカルなプロパティ
    /// <summary>
    /// A new instance is built on every AddPost call, so this holds the parameters of the last
    /// request.
    /// </summary>
    protected InParam inParam;
    #endregion

    #region PhotonForwardSCWebの引数
    /// <summary>
    /// SCWeb引数
    /// </summary>
    public class InParam : NwSCWebCmdBase.NwSCWebData
    {
        public ApiParam api_param;
        public InParam()
        {
        }
    }
    #endregion
    #region 初期化
    public NwSCWebCmdQuestTicketUse()
    {
		Debug.LogWarning ("NwSCWebCmdQuestTicketUse");
        urlData = new UrlData(apiUrl, false, true, true, false);
    }
    #endregion

    #region サーバーAPIの引数
    /// <summary>
    /// サーバーAPIの引数
    /// </summary>
    public class ApiParam
    {
        public ApiParam()
        {
        }
    }
    #endregion

    #region SCWeb共通パラメータを追加
    /// <summary>
    /// nginx共通パラメータを追加
    /// </summary>
    protected override void AddHkeys()
    {
        this.hkeys.Clear();
    }
    /// <summary>
    /// postデータを追加
    /// </summary>
    protected override void AddPost()
    {
        // The request body is an InParam wrapping an ApiParam with no fields, and the result of
        // SetSCWebData is stored in json.
        this.inParam = new InParam();
        this.inParam.api_param = new ApiParam();

        this.json = SetSCWebData(this.inParam);
    }
    #endregion

    #region SCWebApi共通パラメータの受け取り
    /// <summary>
    /// SCWebApiからの戻り値を受け取る判定処理
    /// </summary>
    public override NetworkSCWebError Parse(byte[] bytes)
    {
        // The reply is decoded with the shared security key, and quest data is rebuilt only when
        // the error code is 0.
        var wJsonData = GetJsonData(bytes, authClass.SharedSecurityKey);
        if (SCWebErrorCode == 0)
        {
            GameData wGameData = GameManager.Instance.GameData;

            JsonData wJsonRoom = wJsonData["data"];
            GetQuestData(wJsonRoom);

        }
		// SetError is called on success as well as on failure, and the same code is returned to
		// the caller.
		SetError((NetworkSCWebError)SCWebErrorCode, SCWebErrorMessage);
		return (NetworkSCWebError)SCWebErrorCode;
    }
	#endregion

}
