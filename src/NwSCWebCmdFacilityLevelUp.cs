/*
 * Sends a level-up request for one master facility id and parses the reply. The request side
 * matches the generate command: a fixed endpoint, an id wrapped in InParam/ApiParam, and no hash
 * keys. On error code 0, Parse copies the pay_results and get_results entries into
 * facilityLevelUpResult and refreshes the facility list through the base helper. The error is
 * registered and returned whether or not the request succeeded.
 */
using UnityEngine;

using System;											// can use [Serializable]
using System.Collections;								// can use IEnumerator
using System.Collections.Generic;						// can use List<T>

using Circle.Data;										// GameData

using Circle.Common.SCWeb;

public class NwSCWebCmdFacilityLevelUp : NwSCWebCmdFacilityBase
{
	private int mstFacilityId;

	public NwSCWebCmdFacilityLevelUp(int mstFacilityId) : base()
	{
		urlData = new UrlData("/verified/facility/levelup", false, true, true, false);
		this.mstFacilityId = mstFacilityId;
	}

	// InParam用クラス準備
	// ---[以下はchild側に実装]---
	protected InParam inParam;
	// ---[以上は子クラス側に実装]---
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
		// A fresh request object is built per call, holding only the stored facility id.
		inParam = new InParam();
		inParam.api_param = new ApiParam();
		inParam.api_param.mst_facility_id = this.mstFacilityId;

		json = SetSCWebData (inParam);
	}


	public class InParam : NwSCWebData
	{
		public ApiParam	api_param;
	}

	public class ApiParam
	{
		public int mst_facility_id;
	}
	//------------------------------------------

	public override NetworkSCWebError Parse(byte[] bytes)
	{
		LitJson.JsonData rootJson = GetJsonData(bytes, authClass.SharedSecurityKey);

		// On a nonzero code, facilityLevelUpResult and the facility list are not touched.
		if(SCWebErrorCode == 0)
		{
			GameData gameData = GameManager.Instance.GameData;

			// dataデータ
			LitJson.JsonData jsonData = rootJson["data"];

			// 報酬?
			if(IsContain(jsonData, "levelup_result"))
			{

				// pay_results is a list; its entries are copied into the one payResult, as below.
				foreach(LitJson.JsonData jsonLevelup in jsonData["levelup_result"]["pay_results"])
				{
					CopyJsonToReward(jsonLevelup, gameData.facilityLevelUpResult.payResult);
				}

				// get_results is an array, and every element is passed into the one getResult
				// object.
				foreach(LitJson.JsonData aResult in jsonData["levelup_result"]["get_results"])
				{
					CopyJsonToReward(aResult, gameData.facilityLevelUpResult.getResult);
				}
			}

			// This is optional. Without user_facility_list, the previous facility list stays in
			// place.
			if(IsContain(jsonData, "user_facility_list"))
			{
				CopyJsonToFacility(jsonData["user_facility_list"]);
			}

		}

		// This runs whatever the code is, so callers always get the error registered.
		SetError((NetworkSCWebError)SCWebErrorCode,SCWebErrorMessage);
		Debug.Log("ERROR CODE=" + SCWebErrorCode + ",MESSAGE=" + SCWebErrorMessage);

		return (NetworkSCWebError)SCWebErrorCode;

	}

}
