/*
 * Sends a generate request for one master facility id and parses the reply. The constructor fixes
 * the endpoint and keeps the id. AddPost wraps the id in InParam/ApiParam and serializes it into
 * json, while AddHkeys empties the hash key list. Parse changes GameData only when the error code
 * is 0. It fills facilityResult with the user facility and its collected rewards, then refreshes
 * the facility list through the base helper. The error is registered and returned in every case.
 */
using UnityEngine;

using System;											// can use [Serializable]
using System.Collections;								// can use IEnumerator
using System.Collections.Generic;						// can use List<T>

using Circle.Data;										// GameData

using Circle.Common.SCWeb;

public class NwSCWebCmdFacilityGenerate : NwSCWebCmdFacilityBase
{
	private int mstFacilityId;

	public NwSCWebCmdFacilityGenerate(int mstFacilityId) : base()
	{
		urlData = new UrlData("/verified/facility/generate", false, true, true, false);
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
		// A new InParam is built on every call, so a repeated AddPost never reuses an earlier
		// request object.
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

		// When the code is nonzero, facilityResult and the facility list keep their previous
		// values.
		if(SCWebErrorCode == 0)
		{
			GameData gameData = GameManager.Instance.GameData;

			// dataデータ
			LitJson.JsonData jsonData = rootJson["data"];

			if(IsContain(jsonData, "generate_result"))
			{
				// Only the presence of generate_result is checked. Its user_facility and
				// get_results members are indexed directly.
				LitJson.JsonData jsonFacility = jsonData["generate_result"]["user_facility"];
				GetInt(ref gameData.facilityResult.userFacility.trnUserId,				jsonFacility,	"trn_user_id");
				GetInt(ref gameData.facilityResult.userFacility.id,						jsonFacility,	"mst_facility_id");
				GetInt(ref gameData.facilityResult.userFacility.level,					jsonFacility,	"level");
				GetInt(ref gameData.facilityResult.userFacility.lastUpdateUnixtime,		jsonFacility,	"last_update_unixtime");

				// Cleared before refilling so results from an earlier generate don't pile up.
				// get_results is walked as an array of values, not as key/value pairs.
				gameData.facilityResult.getResults.Clear();
				foreach(LitJson.JsonData kv2 in jsonData["generate_result"]["get_results"])
				{
					GetRewardList item = new GetRewardList();
					CopyJsonToReward(kv2, item);
					gameData.facilityResult.getResults.Add(item);
				}
			}

			// When user_facility_list is absent, the stored list is left as it was.
			if(IsContain(jsonData, "user_facility_list"))
			{
				CopyJsonToFacility(jsonData["user_facility_list"]);
			}

		}

		// This runs for success and failure alike.
		SetError((NetworkSCWebError)SCWebErrorCode,SCWebErrorMessage);
		Debug.Log("ERROR CODE=" + SCWebErrorCode + ",MESSAGE=" + SCWebErrorMessage);

		return (NetworkSCWebError)SCWebErrorCode;

	}
}
