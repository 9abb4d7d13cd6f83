/*
 * Base for response handlers. The parser is injected through the write-only Parse property and
 * used by the Response method of subclasses.
 */
using Circle.Common.SCWeb;
using Unity.IO.Compression;
using UnityEngine;

public abstract class NwSCWebResponseBase
{
	protected NwSCWebParseBase parseClass;

	protected bool isBusy;

	public abstract void Response(NwSCWebCmdBase cmd, HttpSCWebResponse response, NetworkSCWebError error);

	public NwSCWebParseBase Parse
	{
		set
		{
			parseClass = value;
		}
	}

	public bool IsBusy
	{
		get
		{
			return isBusy;
		}
	}
}
