/*
 * Reports the start of a tutorial by number. The constructor stores starterNo, AddPost sends it as
 * starter_no, and Parse reads only the error code and message.
 */
using LitJson;
using Circle.Common.SCWeb;

/// <summary>
/// チュートリアルの開始をサーバーに記録する。応答はエラーコードだけを読む
/// </summary>
public class NwSCWebCmdTutorialStarter : NwSCWebCmdBase
{
	protected InParam inParam;
	int starterNo;

	public NwSCWebCmdTutorialStarter(int starterNo) : base()
	{
		urlData = new UrlData("/verified/tutorial/start", false, true, true, false);
		this.starterNo = starterNo;
	}

	protected override void AddHkeys()
	{
		hkeys.Clear();
	}

	protected override void AddPost()
	{
		inParam = new InParam();
		inParam.api_param = new ApiParam();
		inParam.api_param.starter_no = starterNo;
		json = SetSCWebData(inParam);
	}

	public override NetworkSCWebError Parse(byte[] bytes)
	{
		// The response is decoded only for its error fields; its data is ignored.
		GetJsonData(bytes, authClass.SharedSecurityKey);
		SetError((NetworkSCWebError)SCWebErrorCode, SCWebErrorMessage);
		return (NetworkSCWebError)SCWebErrorCode;
	}

	public class InParam : NwSCWebData
	{
		public ApiParam api_param;
	}

	public class ApiParam
	{
		public int starter_no;
	}
}
