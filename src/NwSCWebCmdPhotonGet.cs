/*
 * Asks the server for the Photon access point to use for a host user's session. The constructor
 * keeps trnHostUserId, and AddPost sends it as api_param.trn_host_user_id. When the call succeeds,
 * Parse copies the returned data.access_point string into GameData.photonAccessPoint.
 */
using SCWebCommon = Circle.Common.SCWeb;
using LitJson;

public class NwSCWebCmdPhotonGet : NwSCWebCmdBase
{
    public int trnHostUserId;

    public class InParam : NwSCWebData
    {
		public ApiParam api_param;
    }

    public class ApiParam
	{
		public int trn_host_user_id;
	}

    //** Constructor **//
    public NwSCWebCmdPhotonGet(int trnHostUserId)
	{
		// apiUrl is already set here because instance field initializers run before the
		// constructor body.
		urlData = new UrlData(apiUrl, false, true,true, false);

        this.trnHostUserId = trnHostUserId;
	}

    protected NwSCWebCmdPhotonGet.InParam inParam;
    readonly string apiUrl = "/verified/photon/access_point/get";

	protected override void AddHkeys()
	{
        hkeys.Clear();
    }

    protected override void AddPost()
    {
        inParam = new InParam();
        inParam.api_param = new ApiParam();
        inParam.api_param.trn_host_user_id = trnHostUserId;

        this.json = SetSCWebData(inParam);

        return;
    }

    //** Response **//
    public override SCWebCommon.NetworkSCWebError Parse(byte[] bytes)
    {
        JsonData root = this.GetJsonData(bytes, this.authClass.SharedSecurityKey);
        if (this.SCWebErrorCode == 0)
        {
            var container = root["data"];
            // photonAccessPoint is reached through the type name, so the result lands in shared
            // static state rather than on this command. A nonzero error code leaves it unchanged.
            GetStr(ref Circle.Data.GameData.photonAccessPoint, container, new string[] { "access_point" });
        }

        SetError((SCWebCommon.NetworkSCWebError)this.SCWebErrorCode, this.SCWebErrorMessage);

        return (SCWebCommon.NetworkSCWebError)this.SCWebErrorCode;
    }
}
