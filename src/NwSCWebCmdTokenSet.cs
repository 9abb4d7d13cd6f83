/*
 * Registers the push token. The constructor stores it, AddPost sends it as api_param.token, and
 * Parse records only the error code and message. Parse also leaves Data as an empty new response
 * object.
 */
using UnityEngine;

using System;											// can use [Serializable]
using System.Collections;								// can use IEnumerator
using System.Collections.Generic;						// can use List<T>

using Circle.Common.SCWeb;

/// <summary>
/// Adds nothing of its own; it carries only what NwSCWebResponseData defines.
/// </summary>
public class NwSCWebDataTokenSet : NwSCWebCmdBase.NwSCWebResponseData
{
}

/// <summary>
/// プッシュ通知のトークン（端末の登録ID）をサーバーに送る。応答はエラーコードだけを読む
/// </summary>
public class NwSCWebCmdTokenSet : NwSCWebCmdBase
{
	// 毎回作る必要があるデータ
	public NwSCWebDataTokenSet Data { get; private set; }
	// ---[以下はchild側に実装]---
	// InParam用クラス準備
	protected InParam inParam;
	// ---[以上は子クラス側に実装]---
	//------------------------------------------

	string token = string.Empty;

	public NwSCWebCmdTokenSet(string token):base()
	{
		urlData = new UrlData("/verified/push/token/set", false, true, true, false);
		// The token is sent as given, and it is not checked for null or empty here.
		this.token = token;
	}

	//------------------------------------------
	/* HashKeyの追加 */
	protected override void AddHkeys() {
		// 何もすることはない
		hkeys.Clear();
	}
	//------------------------------------------
	/* POST部の実装 */
	protected override void AddPost()
	{
		inParam = new InParam();
		inParam.api_param = new ApiParam();
		inParam.api_param.token = token;

		json = SetSCWebData (inParam);
	}


	public class InParam : NwSCWebData
	{
		public ApiParam	api_param;
	}

	public class ApiParam
	{
		public string token;
	}
	//------------------------------------------

	public class OutParam
	{
		// --- 返却するやつ ---
		public NwSCWebDataTokenSet   data;
	}

	//------------------------------------------
	public override NetworkSCWebError Parse(byte[] bytes)
	{
		// エラーコードとメッセージを読むために復号する
		LitJson.JsonData rootJson = GetJsonData(bytes, authClass.SharedSecurityKey);

		// 毎回作る必要があるデータ
		Data = new NwSCWebDataTokenSet();

		// The error is recorded and logged on every call, whether or not it succeeded.
		SetError((NetworkSCWebError)SCWebErrorCode,SCWebErrorMessage);
		Debug.Log("ERROR CODE=" + SCWebErrorCode + ",MESSAGE=" + SCWebErrorMessage);

		return (NetworkSCWebError)SCWebErrorCode;

	}
}
