/*
 * Wraps a finished WWW request. It copies the response headers into a case-insensitive multimap,
 * takes an integer result code from the lhf_result header, unescapes the apicheckerdebug header,
 * and keeps the body text and bytes only when the transfer reported no error. With a null WWW
 * every field keeps its default.
 */
using VELBEVEX.Network;
using System;
using System.Collections.Generic;
using UnityEngine;

public class HttpSCWebResponse
{
	private const int HttpErrorResult = -90010;

	private int lhfResult;

	private string text;

	private byte[] bytes;

	private string httpMessage;

	private string apiCheckerMessage;

	private string ResponseHeaderResultKey = "lhf_result";
	private Dictionary<string, List<string>> headers = new Dictionary<string, List<string>>();

	public HttpSCWebResponse(HttpSCWebRequest request)
	{
		Initialize(request.Www);
	}

	public int Result
	{
		get
		{
			return lhfResult;
		}
	}

	public string Text
	{
		get
		{
			return text;
		}
	}

	public byte[] Bytes
	{
		get
		{
			return bytes;
		}
	}

	public string HttpMessage
	{
		get
		{
			return httpMessage;
		}
	}

	public string ApiCheckerMessage
	{
		get
		{
			return apiCheckerMessage;
		}
	}

	private void Initialize(WWW www)
	{
		if (www != null)
		{
			NwLogger.AddLog("responseHeaders...", false);
			foreach (KeyValuePair<string, string> responseHeader in www.responseHeaders)
			{
				AddHeader(responseHeader.Key, responseHeader.Value);
				NwLogger.AddLog("key: " + responseHeader.Key + " value: " + responseHeader.Value, false);
			}
			string text = www.text;
			NwLogger.AddLog("bodyText: " + text, false);
			// Result stays 0 when the header is absent or not an integer; for example, "abc" fails
			// TryParse and leaves 0.
			lhfResult = 0;
			string header = GetHeader(ResponseHeaderResultKey);
			int result;
			if (!string.IsNullOrEmpty(header) && int.TryParse(header, out result))
			{
				lhfResult = result;
			}
			apiCheckerMessage = GetHeader("apicheckerdebug");
			if (!string.IsNullOrEmpty(apiCheckerMessage))
			{
				apiCheckerMessage = WWW.UnEscapeURL(apiCheckerMessage);
			}
			NwLogger.AddLog("apicheckerdebug: " + apiCheckerMessage, true);
			httpMessage = string.Empty;
			if (string.IsNullOrEmpty(www.error))
			{
				this.text = www.text;
				bytes = www.bytes;
			}
			else
			{
				// A result code already sent by the server takes precedence over the generic HTTP
				// failure code.
				if (lhfResult == 0)
				{
					lhfResult = HttpErrorResult;
				}
				httpMessage = www.error;
				NwLogger.AddLog("http message: " + httpMessage, true);
			}
			NwLogger.WriteLog(null, false);
		}
	}

	private void AddHeader(string name, string value)
	{
		GetHeaders(name).Add(value.Trim());
	}

	public List<string> GetHeaders(string name)
	{
		name = name.Trim();
		// Names are compared with a linear ignore-case scan, so "Content-Type" and "content-type"
		// share one list. A name that is not found gets a new empty list stored under it, and that
		// name then appears in AvailableHeaders.
		foreach (string key in headers.Keys)
		{
			if (string.Compare(name, key, true) == 0)
			{
				return headers[key];
			}
		}
		List<string> list = new List<string>();
		headers[name] = list;
		return list;
	}

	public List<string> AvailableHeaders()
	{
		return new List<string>(headers.Keys);
	}

	public string GetHeader(string name)
	{
		List<string> headers = GetHeaders(name);
		if (headers.Count == 0)
		{
			return string.Empty;
		}
		// Repeated headers keep every value, and the last one added is returned.
		return headers[headers.Count - 1];
	}
}
