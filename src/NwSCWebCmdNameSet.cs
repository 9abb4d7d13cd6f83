/*
 * Sends a chosen name to the register name set endpoint and reports the resulting error code. The
 * constructor stores the name, and AddPost wraps it as api_param.name and serializes it into json
 * through SetSCWebData. Parse decodes the reply with the shared security key and passes its code
 * to SetError.
 */
using SCWebCommon = Circle.Common.SCWeb;
using LitJson;

public class NwSCWebCmdNameSet : NwSCWebCmdBase
{
    public class InParam : NwSCWebData
    {
        public ApiParam api_param;
    }

    public class ApiParam
    {
        public string name;
    }

    public class OutParam
    {
        public NwSCWebDataNameSet data;
    }

    public NwSCWebCmdNameSet(string name)
    {
        urlData = new UrlData("/verified/register/name/set", false, true, true, false);
        this.name = name;
    }

    protected NwSCWebCmdNameSet.InParam inParam;

    string name = string.Empty;
    public NwSCWebDataNameSet Data { get; private set; }

    protected override void AddHkeys()
    {
        hkeys.Clear();
    }

    protected override void AddPost()
    {
        inParam = new InParam();
        inParam.api_param = new ApiParam();
        inParam.api_param.name = name;
        json = SetSCWebData(inParam);
    }

    public override SCWebCommon.NetworkSCWebError Parse(byte[] bytes)
    {
        var root = GetJsonData(bytes, authClass.SharedSecurityKey);
        // Data is replaced by a newly built object on each parse, and the decoded root is not read
        // into it.
        Data = new NwSCWebDataNameSet();
        SetError((SCWebCommon.NetworkSCWebError)SCWebErrorCode, SCWebErrorMessage);
        return (SCWebCommon.NetworkSCWebError)SCWebErrorCode;
    }
}
