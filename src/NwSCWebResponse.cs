/*
 * Parses the response body with the assigned parser only when bytes arrived without a network
 * error. It then finishes the command with the parse error, or with the incoming error otherwise.
 */
using Circle.Common.SCWeb;
using VELBEVEX.Network;
using Unity.IO.Compression;
using UnityEngine;

public class NwSCWebResponse : NwSCWebResponseBase
{
	protected string responseHeaderHashKey = "lhfhash";

	public override void Response(NwSCWebCmdBase cmd, HttpSCWebResponse response, NetworkSCWebError error)
	{
		if (response != null && response.Bytes != null &&error == NetworkSCWebError.NoError)
		{
			error = parseClass.Parse(cmd, response);
		}
		cmd.Finish(error);
	}
}
