/*
 * Shared parsing for facility commands. CopyJsonToFacility rebuilds GameData's userFacilityList
 * from a JSON object keyed by numeric strings. Each entry becomes one FacilityList holding the
 * current facility, its rewards, the next-level facility, its rewards, and the price. The generate
 * and level-up commands call it after parsing their own results. The list is cleared first, so
 * each call replaces everything stored before rather than merging.
 */
using UnityEngine;

using System;											// can use [Serializable]
using System.Collections;								// can use IEnumerator
using System.Collections.Generic;						// can use List<T>

using Circle.Data;										// GameData

using Circle.Common.SCWeb;

public class NwSCWebCmdFacilityBase : NwSCWebCmdBase
{
	public NwSCWebCmdFacilityBase():base()
	{
	}

	// 施設取得共通関数
	public void CopyJsonToFacility(LitJson.JsonData jsonFacility)
	{
		GameData gameData = GameManager.Instance.GameData;

		// 施設詳細データ

		gameData.userFacilityList.Clear();

		// user_facility_listを解析
		foreach(KeyValuePair<string, LitJson.JsonData> kvLevel in jsonFacility)
		{
			// Convert.ToInt32 throws FormatException on a non-numeric key and OverflowException on
			// one outside int range. For example, "12" gives 12.
			int key = Convert.ToInt32(kvLevel.Key);

			FacilityList result = new FacilityList();

			// These values sit directly on the entry. The two user_facility values below come from
			// an object nested inside it.
			GetInt(ref result.facilityDetail.id,						kvLevel.Value,	"mst_facility_id");
			GetInt(ref result.facilityDetail.level,						kvLevel.Value,	"level");
			GetInt(ref result.facilityDetail.generateOffsetType,		kvLevel.Value,	"generate_offset_type");
			GetInt(ref result.facilityDetail.generateType,				kvLevel.Value,	"generate_type");
			GetInt(ref result.facilityDetail.generateVvalue,			kvLevel.Value,	"generate_value");
			GetInt(ref result.facilityDetail.stock,						kvLevel.Value,	"stock");
			GetStr(ref result.facilityDetail.name,						kvLevel.Value,	"name");
			GetStr(ref result.facilityDetail.comment,					kvLevel.Value,	"comment");
			GetInt(ref result.facilityDetail.trnUserId,					kvLevel.Value,	"user_facility", "trn_user_id");
			GetInt(ref result.facilityDetail.lastUpdateUnixtime,		kvLevel.Value,	"user_facility", "last_update_unixtime");

			result.reward.Clear();
			// "reward" is optional. It is walked as key/value pairs, so it must be a JSON object.
			// Its keys are ignored and only the values become GetRewardList items, added in
			// enumeration order.
			if(IsContain(kvLevel.Value, "reward"))
			{
				foreach(KeyValuePair<string, LitJson.JsonData> kv2 in kvLevel.Value["reward"])
				{
					GetRewardList item = new GetRewardList();
					CopyJsonToReward(kv2.Value, item);
					result.reward.Add(item);
				}
			}

			// The next_facility object mirrors the current details except for the user_facility
			// values, which it does not carry.
			GetInt(ref result.nextFacilityDetail.id,						kvLevel.Value,	"next_facility", "mst_facility_id");
			GetInt(ref result.nextFacilityDetail.level,						kvLevel.Value,	"next_facility", "level");
			GetInt(ref result.nextFacilityDetail.generateOffsetType,		kvLevel.Value,	"next_facility", "generate_offset_type");
			GetInt(ref result.nextFacilityDetail.generateType,				kvLevel.Value,	"next_facility", "generate_type");
			GetInt(ref result.nextFacilityDetail.generateVvalue,			kvLevel.Value,	"next_facility", "generate_value");
			GetInt(ref result.nextFacilityDetail.stock,						kvLevel.Value,	"next_facility", "stock");
			GetStr(ref result.nextFacilityDetail.name,						kvLevel.Value,	"next_facility", "name");
			GetStr(ref result.nextFacilityDetail.comment,					kvLevel.Value,	"next_facility", "comment");

			// Handled the same way as reward: optional, treated as an object, keys dropped.
			result.nextReward.Clear();
			// next_reward	がある場合
			if(IsContain(kvLevel.Value, "next_reward"))
			{
				foreach(KeyValuePair<string, LitJson.JsonData> kv2 in kvLevel.Value["next_reward"])
				{
					GetRewardList item = new GetRewardList();
					CopyJsonToReward(kv2.Value, item);
					result.nextReward.Add(item);
				}
			}

			// The price object supplies the payment name, type, id and amount shown for this
			// entry.
			GetStr(ref result.payname,	kvLevel.Value,	"price", "name");
			GetInt(ref result.payType,	kvLevel.Value,	"price", "pay_type");
			GetInt(ref result.payId,	kvLevel.Value,	"price", "pay_id");
			GetInt(ref result.payValue,	kvLevel.Value,	"price", "pay_value");

			// Stored under the JSON key, not under mst_facility_id. An entry keyed "3" lands at
			// key 3 whatever its id.
			gameData.userFacilityList[key] = result;
		}


	}

}
