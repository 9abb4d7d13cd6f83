/*
 * Two server commands for unit data. Each fills `urlData` in its constructor and builds its post
 * body in `AddPost`. `Parse` reads the reply JSON with the shared key, writes into
 * `GameManager.Instance.GameData` only when the error code is `NoError`, and then always records,
 * logs and returns that code. The grow command sends a unit ID, level and flag, and rebuilds
 * `unitGrowResult` from the pay result and the get results. The refresh command sends an empty
 * parameter object, reloads the card bonus table, rebuilds the whole user unit list and then
 * clears the saved new flag.
 */
using System;
using System.Collections.Generic;
using Circle.Data;

/** 
*　　@Brief バトル強化SCWEB通信
*/ 
public class NwSCWebCmdUnitGrow : NwSCWebCmdBase
{
	//通信用パラメータ
	int mstUnitId;
	int growLevel;
	int asPossibleFlg;

	/// <summary>
	/// Keeps the last body built by `AddPost` so it stays reachable after the request is
	/// serialized.
	/// </summary>
	protected InParam inParam;
	/** @Summary コンストラクタ
     *　 @param  mstUnitId マスターユニットID
     *　 @param  growLevel 強化前LV
     *　 @param  asPossibleFlg 最大数チェックフラグ
     */ 
	public NwSCWebCmdUnitGrow(int mstUnitId,int growLevel,int asPossibleFlg)
	{
		// The endpoint path plus three boolean options passed to the base `UrlData`; what each
		// option does is defined in that type.
		urlData = new UrlData("/verified/card/grow", false, true, true);
		this.mstUnitId = mstUnitId;
		this.growLevel = growLevel;
		this.asPossibleFlg = asPossibleFlg;
	}

	/** @Summary hkeys値セット
	*/
	protected override void AddHkeys()
	{ 
		// No header keys are sent for this command; clearing drops any keys left from an earlier
		// use of the same instance.
		hkeys.Clear();
	}

	/** @Summary json値セット
	*/
	protected override void AddPost()
	{
		// A new `InParam` is built on every call, so the body always holds the values given to the
		// constructor.
		inParam = new InParam();
		inParam.api_param = new ApiParam();
		inParam.api_param.mst_card_id = mstUnitId;
		inParam.api_param.grow_level = growLevel; 
		inParam.api_param.as_possible_flg = asPossibleFlg; 

		// The serialized body is stored in `json` for the base class to send.
		json = SetSCWebData(inParam);
	}

	/** @Summary パース処理
	*/ 
	public override Circle.Common.SCWeb.NetworkSCWebError Parse(byte[] bytes)
	{
		LitJson.JsonData jd = GetJsonData(bytes, authClass.SharedSecurityKey);

		// Game data is touched only on success; on any error code the previous `unitGrowResult` is
		// left in place.
		if (SCWebErrorCode == (int)Circle.Common.SCWeb.NetworkSCWebError.NoError)
		{
			GameData gd = GameManager.Instance.GameData;
								
			// Replacing the whole result object means no pay or get entries from an earlier grow
			// survive into this one.
			gd.unitGrowResult = new UnitGrowResult();
				
			// SCWebのカテゴリ=グローバルの情報
			LitJson.JsonData jdGrowResult = jd["data"]["grow_card_result"];

			// 支払報酬
			GetRewardList rewardList = gd.unitGrowResult.payResult;
			// `pay_result` is optional. `rewardList` refers to the new result's `payResult`
			// object, so it is filled in place and needs no assignment back.
			if(IsContain(jdGrowResult, "pay_result"))
			{
				GetPayResult(rewardList , jdGrowResult["pay_result"]);
				UnityEngine.Debug.Log("Grow Pay payResult.type="+gd.unitGrowResult.payResult.type);
			}

			// 獲得情報
			gd.unitGrowResult.unitDetail = new UnitDetail();
			// This clears the list on the fresh `UnitGrowResult`, so nothing from an earlier grow
			// is carried over.
			gd.unitGrowResult.getResults.Clear();

			// `get_results` is read without a presence check, unlike `pay_result`.
			foreach(LitJson.JsonData item in jdGrowResult["get_results"])
			{
				GetRewardList rewardList2 = new GetRewardList();
				CopyJsonToReward(item,rewardList2);
				// Type 9 entries become `unitDetail` and are not added to `getResults`; if several
				// arrive, the last one wins. Every other type goes into the list.
				if (rewardList2.type == 9)//報酬=ユニット
				{
					gd.unitGrowResult.unitDetail = rewardList2.unitDetail;
					UnityEngine.Debug.LogWarning("強化後Unit名="+gd.unitGrowResult.unitDetail.name);
				}
				else
				{
					gd.unitGrowResult.getResults.Add(rewardList2);
				}

			}
		}

		// エラーコードと、エラーメッセージをセット
		SetError((Circle.Common.SCWeb.NetworkSCWebError)SCWebErrorCode, SCWebErrorMessage);
		UnityEngine.Debug.Log("ERROR CODE=" + SCWebErrorCode + ",MESSAGE=" + SCWebErrorMessage);

		// The same code passed to `SetError` is returned, so callers see `NoError` only when the
		// data above was applied.
		return (Circle.Common.SCWeb.NetworkSCWebError)SCWebErrorCode;
	}

	/** @Summary 支払報酬情報の取得
     *　 @param  payResult  RewardListクラス
     *　 @param  jsonData Jsonクラス
     */ 
	public void GetPayResult(GetRewardList payResult, LitJson.JsonData jsonData)
	{
		// Copies `pay_result` into the given object instead of returning a new one, so callers
		// keep their reference.
		CopyJsonToReward(jsonData,payResult);
	}
		
	/** @Summary 強化ユニット情報の取得
     *　 @param  unitDetail  UnitDetailクラス
     *　 @param  jsonData Jsonクラス
     */ 
	public void GetGrowUnit(UnitDetail unitDetail, LitJson.JsonData jsonData)
	{
		// Reads the grow unit from `user_card`. Values under `params` are the gains from this
		// grow, while `user_card` and its `card` object give the resulting state.
		GetInt(ref unitDetail.mstUnitId , jsonData, "user_card", "card", "mst_card_id");//"mst_card_id":"1"
		string userCard = "user_card";
		
		//	ここからparamsフィールドなので独立させます
		string strParams = "params";
		// `new_flg` is cast to bool only when the key exists; otherwise `newFlg` keeps its earlier
		// value.
		if (IsContain(jsonData, strParams, "new_flg") == true)
		{
			unitDetail.newFlg = (bool)jsonData[strParams]["new_flg"];	//"new_flg":true
		}		
		GetInt(ref unitDetail.addCurrentExp , jsonData,strParams , "add_current_exp");		//"add_current_exp":40
		GetInt(ref unitDetail.addUnitLevel , jsonData, strParams, "add_card_level");	//"add_card_level":1
		GetInt(ref unitDetail.addReinforceCount , jsonData, strParams, "add_reinforce_count");	//"add_reinforce_count":0
		GetInt(ref unitDetail.addLife , jsonData,strParams , "add_life");		//"add_life":50
		GetInt(ref unitDetail.addPower , jsonData,strParams , "add_power");	//"add_power":53
		GetInt(ref unitDetail.getUnixTime , jsonData, userCard, "get_unixtime");	//"get_unixtime":1343557835
		GetInt(ref unitDetail.currentExp , jsonData, userCard, "current_exp");		//"current_exp":1235
		GetInt(ref unitDetail.deleteExpBonus , jsonData, userCard, "delete_exp_bonus");		//"delete_exp_bonus":2
		
		// Indexes `user_card.card` directly, so a reply without that object fails here rather than
		// being skipped.
		LitJson.JsonData cardData = jsonData["user_card"]["card"];
		//	ここからcardフィールドなので独立させます
		GetInt(ref unitDetail.level, cardData, "card_level");					//"card_level":3
		GetInt(ref unitDetail.levelMax, cardData, "card_level_max");			//"card_level_max":15
		GetInt(ref unitDetail.reinforceCount, cardData, "reinforce_count");		//"reinforce_count":0
		GetInt(ref unitDetail.cardLevelMaxExtend, cardData, "card_level_max_extend");	//"card_level_max_extend":0
		GetInt(ref unitDetail.cardLevelMaxExtendLimit, cardData, "card_level_max_extend_limit");	//"card_level_max_extend_limit":0
		GetInt(ref unitDetail.nextExp, cardData, "next_exp");					//"next_exp":200
		GetInt(ref unitDetail.life, cardData, "life");							//"life":550
		GetInt(ref unitDetail.power, cardData, "power");						//"power":1448
		GetInt(ref unitDetail.unitRare, cardData, "card_rare");				//"card_rare":1
		GetStr(ref unitDetail.name, cardData, "name");							//"name":"ブロンズユニット"
		GetStr(ref unitDetail.comment, cardData, "comment");					//"comment":コメント
		GetInt(ref unitDetail.element, cardData, "element");					//"element":1
		GetInt(ref unitDetail.unitLevelType, cardData, "card_level_type");		//"card_level_type"
	}

	#region Input InData
	/** @Summary InParam
	*/
	public class InParam : NwSCWebData
	{
		public ApiParam api_param;
	}

	/** @Summary ApiParam
	*/
	public class ApiParam
	{
		/// <summary>
		/// The field names match the server's keys, because `SetSCWebData` serializes this object
		/// as the request body.
		/// </summary>
		public int mst_card_id;
		public int grow_level;
		public int as_possible_flg;
	}

	#endregion
}

/** 
*　　@Brief ユニットリフレッシュSCWEB通信
*/ 
public class NwSCWebCmdUnitRefresh : NwSCWebCmdBase
{
	//通信用パラメータ
	protected InParam inParam;
	/** @Summary コンストラクタ
     */ 
	public NwSCWebCmdUnitRefresh()
	{
		// The refresh command takes no arguments; the server returns the full card list for the
		// user.
		urlData = new UrlData("/verified/user/card/refresh", false, true, true);
	}

	/** @Summary hkeys値セット
	*/
	protected override void AddHkeys()
	{ 
		hkeys.Clear();
	}

	/** @Summary json値セット
	*/
	protected override void AddPost()
	{
		inParam = new InParam();
		inParam.api_param = new ApiParam();
	
		// The body holds only an empty `api_param` object.
		json = SetSCWebData(inParam);
	}

	/** @Summary パース処理
	*/ 
	public override Circle.Common.SCWeb.NetworkSCWebError Parse(byte[] bytes)
	{
		LitJson.JsonData jd = GetJsonData(bytes, authClass.SharedSecurityKey);

		if (SCWebErrorCode == (int)Circle.Common.SCWeb.NetworkSCWebError.NoError)
		{
			GameData gd = GameManager.Instance.GameData;
			LitJson.JsonData jdGacha = jd["data"];
			// The bonus table is loaded before the unit list is built.
			GetUnitBonus(jdGacha);
			// A new list replaces the old one, so units missing from this reply disappear from
			// game data.
			gd.userUnitList = new List<UserUnitList>();
			
			foreach (KeyValuePair<string, LitJson.JsonData> item in jdGacha["user_card_list"])
			{
				UserUnitList userUnitList = new UserUnitList();
				// Each key of `user_card_list` is the unit ID as a string; `Convert.ToInt32`
				// throws on a key that is not numeric.
				userUnitList.id = System.Convert.ToInt32(item.Key);						//"mst_card_id"
				GetInt(ref userUnitList.getUnixTime , item.Value , "get_unixtime");			//"get_unixtime"
				GetInt(ref userUnitList.favoriteFlg , item.Value , "favorite_flg");			//"favorite_flg" 
				// Every unit loaded here is marked new (1) before `SaveUnitNewFlag(false)` runs
				// below.
				userUnitList.newFlg = 1;
				GetInt(ref userUnitList.currentExp , item.Value , "current_exp");			//"current_exp"
				GetInt(ref userUnitList.deleteExpBonus , item.Value , "delete_exp_bonus");			//"delete_exp_bonus"
				//	ここからcardフィールドなので独立させます
				GetInt(ref userUnitList.unitLevel , item.Value , "card","card_level");	//"card_level":3
				GetInt(ref userUnitList.unitLevelMax , item.Value , "card","card_level_max");	//"card_level_max":15
				GetInt(ref userUnitList.reinforceCount , item.Value , "card","reinforce_count");	//"reinforce_count":0
				GetInt(ref userUnitList.cardLevelMaxExtend , item.Value , "card","card_level_max_extend");	//"card_level_max_extend":0
				GetInt(ref userUnitList.cardLevelMaxExtendLimit , item.Value , "card","card_level_max_extend_limit");	//"card_level_max_extend_limit":0
				GetInt(ref userUnitList.nextExp , item.Value , "card","next_exp");					//"next_exp":200
				
				// Life and power come from `UnitMaster`, using the ID, level and reinforce count
				// read above, not from the reply.
				userUnitList.life = GameManager.Instance.UnitMaster.GetLife(userUnitList.id, userUnitList.unitLevel, userUnitList.reinforceCount);
				userUnitList.power = GameManager.Instance.UnitMaster.GetPower(userUnitList.id, userUnitList.unitLevel, userUnitList.reinforceCount);
				
				GetInt(ref userUnitList.unitBonusCounts ,item.Value , "card","unitBonusCounts");
				
				gd.userUnitList.Add(userUnitList);
			}
			
			// Runs once after the list is rebuilt, and only on success.
			gd.SaveUnitNewFlag(false);
		}

		// エラーコードと、エラーメッセージをセット
		SetError((Circle.Common.SCWeb.NetworkSCWebError)SCWebErrorCode, SCWebErrorMessage);
		UnityEngine.Debug.Log("ERROR CODE=" + SCWebErrorCode + ",MESSAGE=" + SCWebErrorMessage);

		return (Circle.Common.SCWeb.NetworkSCWebError)SCWebErrorCode;
	}

	/** @Summary ユニットボーナスコンテンツ全般データのを取得
     *　 @param  jd  LitJson
     */ 
	private void GetUnitBonus(LitJson.JsonData jd)
	{
		GameData gd = GameManager.Instance.GameData;
		
		// If the reply has no `card_bonus_list`, the existing bonus table is kept unchanged.
		if(IsContain(jd, "card_bonus_list"))
		{
			// When the list is present it replaces the table, so IDs no longer sent are dropped.
			gd.unitBonusList.Clear();
			foreach (KeyValuePair<string, LitJson.JsonData> item in jd["card_bonus_list"])
			{
				//ここでアイテムIDごとで登録
				UnitBonusList unitBonusList = new UnitBonusList();
				unitBonusList.unitBonusDetail.Clear();
				// Each bonus ID maps to an array of entries; each entry carries a reinforce count,
				// scales and a start and end time.
				foreach(LitJson.JsonData itemx in item.Value)
				{
					UnitBonusDetail unitBonusDetail = new UnitBonusDetail();
					
					GetInt(ref unitBonusDetail.reinforceCount,itemx ,"reinforce_count" );
					GetInt(ref unitBonusDetail.lifeScale,itemx ,"life_scale" );
					GetInt(ref unitBonusDetail.powerScale,itemx ,"power_scale" );
					GetInt(ref unitBonusDetail.pointScale,itemx ,"point_scale" );
					GetInt(ref unitBonusDetail.startUnixtime,itemx ,"start_unixtime" );
					GetInt(ref unitBonusDetail.endUnixtime,itemx ,"end_unixtime" );
					unitBonusList.unitBonusDetail.Add(unitBonusDetail);
				}
				// Assigning through the indexer adds or overwrites, so a repeated ID leaves only
				// the last list.
				gd.unitBonusList[System.Convert.ToInt32(item.Key)] = unitBonusList;
			}
		}
	}

	#region Input InData
	/** @Summary InParam
	*/
	public class InParam : NwSCWebData
	{
		public ApiParam api_param;
	}

	/** @Summary ApiParam
	*/ 
	public class ApiParam
	{
	}

	#endregion
}
