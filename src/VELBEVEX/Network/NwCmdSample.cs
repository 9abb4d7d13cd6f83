/*
 * A network command whose request and response are handled by its NwDataSample: the constructor
 * builds the URL from the data's API name, the Add overrides copy header keys, post fields and
 * headers from the data, and Parse fills the data's output and fires its success event.
 */
namespace VELBEVEX.Network
{
public class NwCmdSample : NwCmdBase{
    NwDataSample data;
	public NwCmdSample(){
		data = new NwDataSample();
		urlData = new NwCmdBase.UrlData (data.ApiName);
	}
	public NwDataSample Data{get{return data;} }

    protected override void AddHkeys()
    {
        hkeys = data.HkeyNames;
    }

    protected override void AddPost()
	{
		data.SetPostData (this);
	}

    protected override void AddHeader()
    {
        data.SetHeaderData(this);
    }

	public override NetworkError Parse(byte[] bytes)
	{
		NetworkError state = null;
		try{
			data.SetOutParam(Parser, bytes);
            state = Result();
		}catch{
			// Any exception, including one thrown by a success handler, is reported as a parse
			// error. The bytes are logged as comma-separated hex, so {0x1A, 0x2B} logs as "1A,2B".
			state = new NetworkError (NetworkError.ClientType.ParseError);
            string dump = System.BitConverter.ToString(bytes).Replace("-", ",");
            NwLogger.AddLog(string.Format("***** Parse error: {0}", dump), false);
        }
		return state;
	}

    public override NetworkError Parse(string text)
    {
		NetworkError state = null;
		try{
            data.SetOutParam(Parser, text);
            state = Result();
        }catch{
			state = new NetworkError (NetworkError.ClientType.ParseError);
        }
		return state;
    }

    private NetworkError Result()
    {
        // Result returns null, which Parse passes back as no error once the event has fired.
        NetworkError state = null;

		data.SucceededEvent.Invoke (data.OutParam);

		return state;
    }
}
}
