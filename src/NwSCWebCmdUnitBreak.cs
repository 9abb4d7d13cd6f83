/*
 * Sends a limit-break request for one card and stores the server's answer in the shared GameData.
 * The constructor fixes the endpoint and keeps the card id. AddPost wraps that id in InParam and
 * serializes it. Parse decodes the reply with the session's shared security key. On success it
 * builds a fresh unitBreakResult: pay_results become a list of paid items, and get_results are
 * split between the updated card detail and other rewards.
 */
using System.Collections.Generic;
using Circle.Common.SCWeb;
using Circle.Data;
using LitJson;
using UnityEngine;

public class NwSCWebCmdUnitBreak : NwSCWebCmdBase
{
	private int mstUnitId;

	protected NwSCWebCmdUnitBreak.InParam inParam;

	public NwSCWebCmdUnitBreak(int mstUnitId)
	{
		this.urlData = new NwSCWebCmdBase.UrlData("/verified/card/limit_break", false, true, true, false);
		this.mstUnitId = mstUnitId;
	}

	protected override void AddHkeys()
	{
		// Leaves hkeys empty, so this command adds no entries of its own.
		this.hkeys.Clear();
	}

	protected override void AddPost()
	{
		this.inParam = new NwSCWebCmdUnitBreak.InParam();
		this.inParam.api_param = new NwSCWebCmdUnitBreak.ApiParam();
		this.inParam.api_param.mst_card_id = this.mstUnitId;
		this.json = this.SetSCWebData(this.inParam);
	}

	public override NetworkSCWebError Parse(byte[] bytes)
	{
		JsonData jsonData = base.GetJsonData(bytes, this.authClass.SharedSecurityKey);
		// Only a zero code touches GameData; on any error the previous unitBreakResult stays in
		// place.
		if (this.SCWebErrorCode == 0)
		{
			GameData gameData = GameManager.Instance.GameData;
			// A new object per success keeps entries from an earlier break out of the lists.
			gameData.unitBreakResult = new UnitBreakResult();
			JsonData growCardResult = jsonData["data"]["grow_card_result"];
			// A missing section is skipped, so the matching list or detail keeps its defaults.
			if (this.IsContain(growCardResult, new string[]
			{
				"pay_results"
			}))
			{
				this.GetPayResult(gameData.unitBreakResult.payResultList, growCardResult["pay_results"]);
			}
			if (this.IsContain(growCardResult, new string[]
			{
				"get_results"
			}))
			{
				this.GetBreakUnit(gameData.unitBreakResult.unitDetail, growCardResult["get_results"]);
			}
		}
		// Runs on success as well, recording code 0 and the server message.
		base.SetError((NetworkSCWebError)this.SCWebErrorCode, this.SCWebErrorMessage);
		Debug.Log("ERROR CODE=" + this.SCWebErrorCode + ",MESSAGE=" + this.SCWebErrorMessage);
		return (NetworkSCWebError)this.SCWebErrorCode;
	}

	private void GetPayResult(List<GetRewardList> payResultList, JsonData jsonData)
	{
		// Each array element becomes one GetRewardList, appended in server order.
		foreach (JsonData payResult in jsonData)
		{
			GetRewardList getRewardList = new GetRewardList();
			this.CopyJsonToReward(payResult, getRewardList);
			payResultList.Add(getRewardList);
		}
	}

	private void GetBreakUnit(UnitDetail unitDetail, JsonData jsonData)
	{
		GameData gameData = GameManager.Instance.GameData;
		// Emptied before filling, so only this reply's rewards remain.
		gameData.unitBreakResult.getResults.Clear();
		foreach (JsonData reward in jsonData)
		{
			// Stays 0 if "type" is absent, which routes the entry to the reward list.
			int id = 0;
			this.GetInt(ref id, reward, new string[]
			{
				"type"
			});
			// A type-13 entry carries the card: params.value becomes addBreakLevel and
			// card_limit_result fills unitDetail. If there are several such entries, later ones
			// overwrite earlier fields.
			if (13 == id)
			{
				JsonData card = reward["params"]["card_limit_result"];
				this.GetInt(ref unitDetail.addBreakLevel, reward, new string[]
				{
					"params",
					"value"
				});
				this.GetInt(ref unitDetail.mstUnitId, card, new string[]
				{
					"mst_card_id"
				});
				this.GetInt(ref unitDetail.getUnixTime, card, new string[]
				{
					"get_unixtime"
				});
				this.GetInt(ref unitDetail.currentExp, card, new string[]
				{
					"current_exp"
				});
				this.GetInt(ref unitDetail.favoriteFlg, card, new string[]
				{
					"favorite_flg"
				});
				this.GetInt(ref unitDetail.deleteExpBonus, card, new string[]
				{
					"delete_exp_bonus"
				});
				this.GetInt(ref unitDetail.level, card, new string[]
				{
					"card_level"
				});
				this.GetInt(ref unitDetail.levelMax, card, new string[]
				{
					"card_level_max"
				});
				this.GetInt(ref unitDetail.reinforceCount, card, new string[]
				{
					"reinforce_count"
				});
				this.GetInt(ref unitDetail.cardLevelMaxExtend, card, new string[]
				{
					"card_level_max_extend"
				});
				this.GetInt(ref unitDetail.cardLevelMaxExtendLimit, card, new string[]
				{
					"card_level_max_extend_limit"
				});
				this.GetInt(ref unitDetail.nextExp, card, new string[]
				{
					"next_exp"
				});
				this.GetInt(ref unitDetail.life, card, new string[]
				{
					"life"
				});
				this.GetInt(ref unitDetail.power, card, new string[]
				{
					"power"
				});
				this.GetInt(ref unitDetail.unitRare, card, new string[]
				{
					"card_rare"
				});
				this.GetStr(ref unitDetail.name, card, new string[]
				{
					"name"
				});
				this.GetStr(ref unitDetail.comment, card, new string[]
				{
					"comment"
				});
				this.GetInt(ref unitDetail.element, card, new string[]
				{
					"element"
				});
				this.GetInt(ref unitDetail.unitLevelType, card, new string[]
				{
					"card_level_type"
				});
			}
			else
			{
				// Every other type is copied as an ordinary reward.
				GetRewardList getRewardList = new GetRewardList();
				this.CopyJsonToReward(reward, getRewardList);
				gameData.unitBreakResult.getResults.Add(getRewardList);
			}
		}
	}

	/// <summary>
	/// Serialized by SetSCWebData; the field names become the JSON keys of the request body.
	/// </summary>
	public class InParam : NwSCWebCmdBase.NwSCWebData
	{
		public NwSCWebCmdUnitBreak.ApiParam api_param;
	}

	public class ApiParam
	{
		public int mst_card_id;
	}
}
