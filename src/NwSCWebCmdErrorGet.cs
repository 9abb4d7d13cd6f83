/*
 * Reads the server's error-check reply, decoded with the shared security key. It copies the update
 * flag, examine flag and update URL from "data" into GameData's static fields and logs them. It
 * then registers the base's error code and message and returns that code.
 */
using UnityEngine;

using System;											// can use [Serializable]
using System.Collections;								// can use IEnumerator
using System.Collections.Generic;						// can use List<T>

using Circle.Data;										// GameData

using Circle.Common.SCWeb;

public class NwSCWebCmdErrorGet : NwSCWebCmdBase
{
	public NwSCWebCmdErrorGet():base()
	{
	}

	public override NetworkSCWebError Parse(byte[] bytes)
	{
		LitJson.JsonData rootJson = GetJsonData(bytes, authClass.SharedSecurityKey);

		GameData gameData = GameManager.Instance.GameData;

		// No check of SCWebErrorCode comes first, unlike the facility commands, so these three
		// fields are read from every reply.
		GetBool(ref GameData.updateFlg, rootJson, "data", "update_flg");
		GetBool(ref GameData.errorExamineFlg, rootJson, "data", "examine_flg");
		GetStr(ref GameData.urlUpdate, rootJson, "data", "url_update");

		Debug.LogWarning("updateFlg = " + GameData.updateFlg);
		Debug.LogWarning("errorExamineFlg = " + GameData.errorExamineFlg);
		Debug.LogWarning("urlUpdate = " + GameData.urlUpdate);

		SetError((NetworkSCWebError)SCWebErrorCode,SCWebErrorMessage);
		Debug.Log("ERROR CODE=" + SCWebErrorCode + ",MESSAGE=" + SCWebErrorMessage);

		return (NetworkSCWebError)SCWebErrorCode;

	}
}
