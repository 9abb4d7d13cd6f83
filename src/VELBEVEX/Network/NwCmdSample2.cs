/*
 * Works like the other sample command, but every request and response step is delegated to an
 * NwDataSample2: its API name gives the URL, its header keys, post data and headers feed the
 * request, and its parsed output goes to its success event.
 */
namespace VELBEVEX.Network
{
public class NwCmdSample2 : NwCmdBase{
    NwDataSample2 data;
	public NwCmdSample2(){
		data = new NwDataSample2();
		urlData = new NwCmdBase.UrlData (data.ApiName);
	}
	public NwDataSample2 Data{get{return data;} }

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
			// Exceptions from both parsing and success handlers become a ParseError. The raw bytes
			// are logged in hex with commas, for example {0x0F, 0xA0} as "0F,A0".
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
			// Unlike the byte overload, a failed text parse is not logged.
			state = new NetworkError (NetworkError.ClientType.ParseError);
        }
		return state;
    }

    private NetworkError Result()
    {
        // Stays null, so a successful parse always reports no error after the handlers run.
        NetworkError state = null;

		data.SucceededEvent.Invoke (data.OutParam);

		return state;
    }
}
}
