using Circle.Common.SCWeb;
using LH.Core.Singleton;
using VELBEVEX.Network;
using Unity.IO.Compression;
using UnityEngine;
using LH.Core.Decrypt;

public class NwSCWebResponse : NwSCWebResponseBase
{
	protected string responseHeaderHashKey = "lhfhash";

	public override void Response(NwSCWebCmdBase cmd, HttpSCWebResponse response, NetworkSCWebError error)
	{
		if (response != null && response.Bytes != null &&error == NetworkSCWebError.SUCCESS)
		{
			error = parseClass.Parse(cmd, response);
		}
		cmd.Finish(error);
	}
}
