/*
 * Finish-registration command. It posts an empty api_param to the register-finish endpoint. Parse
 * decodes the reply, replaces Data with a new empty NwSCWebDataFinish, reads nothing from the
 * body, then registers and returns the error code.
 */
using UnityEngine;

using System;											// can use [Serializable]
using System.Collections;								// can use IEnumerator
using System.Collections.Generic;						// can use List<T>

using Circle.Common.SCWeb;

/// <summary>
/// Adds no members, so everything it holds comes from NwSCWebResponseData.
/// </summary>
public class NwSCWebDataFinish : NwSCWebCmdBase.NwSCWebResponseData
{
}

public class NwSCWebCmdFinish : NwSCWebCmdBase
{
	// 毎回作る必要があるデータ
	public NwSCWebDataFinish Data { get; private set; }
	// ---[以下はchild側に実装]---
	// InParam用クラス準備
	protected InParam inParam;
	// ---[以上は子クラス側に実装]---
	//------------------------------------------

	public NwSCWebCmdFinish():base()
	{
	    urlData = new UrlData("/verified/register/finish", false, true, true, false);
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
		// ApiParam declares no fields, so api_param carries no values.
		inParam.api_param = new ApiParam();

		json = SetSCWebData (inParam);
	}


	public class InParam : NwSCWebData
	{
		public ApiParam	api_param;
	}

	public class ApiParam
	{
	}
	//------------------------------------------

	public class OutParam
	{
		// --- 返却するやつ ---
		public NwSCWebDataFinish   data;
	}

	//------------------------------------------
	public override NetworkSCWebError Parse(byte[] bytes)
	{
		LitJson.JsonData rootJson = GetJsonData(bytes, authClass.SharedSecurityKey);

		// 毎回作る必要があるデータ
		Data = new NwSCWebDataFinish();

		// Data has already been replaced whatever the code is, so callers see a fresh empty object
		// after both success and failure.
		SetError((NetworkSCWebError)SCWebErrorCode,SCWebErrorMessage);
		Debug.Log("ERROR CODE=" + SCWebErrorCode + ",MESSAGE=" + SCWebErrorMessage);

		return (NetworkSCWebError)SCWebErrorCode;

	}
}
