/*
 * Sends a shop purchase for one commodity id and, on a successful reply, writes the server's
 * results into the shared GameData singleton. The constructor stores the id, AddPost wraps it in
 * the JSON body, and Parse decodes the reply with the shared security key. Only when the error
 * code is zero does Parse update coin balances, the purchase rewards, the bought commodity's entry
 * and the per-commodity purchase counts. The error code is recorded, logged and returned in every
 * case.
 */
using Circle.Common.SCWeb;
using System.Collections.Generic;
using Circle.Data;

// ショップアイテムの購入
public class NwSCWebCmdShopBuy : NwSCWebCmdBase
{
	public class InParam : NwSCWebData
	{
		public ApiParam api_param;
	}

	public class ApiParam
	{
		public int mst_commodity_id;
	}

	int mstCommodityId;
	protected InParam inParam;

	public NwSCWebCmdShopBuy (int mstCommodityId)
	{
		urlData = new UrlData ("/verified/shop/commodity/buy", false, true, true, false);
		this.mstCommodityId = mstCommodityId;
	}

	protected override void AddHkeys ()
	{
		hkeys.Clear ();
	}

	protected override void AddPost ()
	{
		inParam = new InParam ();
		inParam.api_param = new ApiParam ();

		// PublicParam
		inParam.api_param.mst_commodity_id = mstCommodityId;
		// The serialized body is kept in the inherited json field for sending.
		json = SetSCWebData (inParam);
	}

	public override NetworkSCWebError Parse (byte[] bytes)
	{
		LitJson.JsonData json = GetJsonData (bytes, authClass.SharedSecurityKey);
		// Any nonzero code leaves GameData untouched, so earlier shop data stays as it was.
		if (SCWebErrorCode == 0) {
			GameData gameData = GameManager.Instance.GameData;
			LitJson.JsonData data = json ["data"];
			LitJson.JsonData dataMoneyList = data ["user_money_list"];

			GetInt (ref gameData.realMoneyValue, dataMoneyList, "hasCoins");
			GetInt (ref gameData.realMoneyPaid, dataMoneyList, "hasPaidCoins");
			GetInt (ref gameData.realMoneyFree, dataMoneyList, "hasFreeCoins");

			// A new list replaces the previous purchase's rewards instead of adding to them.
			gameData.shopGetResultList = new List<GetRewardList> ();
			foreach(LitJson.JsonData dataGetResult in data["commodity_buy_result"]["get_results"]) {
				GetRewardList reward = new GetRewardList ();
				CopyJsonToReward (dataGetResult, reward);
				gameData.shopGetResultList.Add (reward);
			}

			if (IsContain (data, "commodity")) {
				LitJson.JsonData dataCommodity = data ["commodity"];
				ComcommodityList comcommodity = new ComcommodityList ();
				GetInt (ref comcommodity.id, dataCommodity, "mst_commodity_id");
				GetInt (ref comcommodity.commodityType, dataCommodity, "commodity_type");
				GetStr (ref comcommodity.name, dataCommodity, "name");
				GetStr (ref comcommodity.comment, dataCommodity, "comment");
				GetInt (ref comcommodity.stock, dataCommodity, "stock");
				GetInt (ref comcommodity.restockType, dataCommodity, "restock_type");
				long longTemp = 0;
				GetLong (ref longTemp, dataCommodity, "start_unixtime");
				// A negative start time is stored as 0, while any other value is read again as an
				// int. For example, -1 becomes 0.
				if (longTemp < 0) {
					comcommodity.startUnixtime = 0;
				} else {
					GetInt (ref comcommodity.startUnixtime, dataCommodity, "start_unixtime");
				}
				longTemp = 0;
				GetLong (ref longTemp, dataCommodity, "end_unixtime");
				if (longTemp < 0) {
					comcommodity.endUnixtime = 0;
				} else {
					GetInt (ref comcommodity.endUnixtime, dataCommodity, "end_unixtime");
				}

				comcommodity.payable = new GetRewardList ();
				CopyJsonToReward (dataCommodity ["payable"], comcommodity.payable);
				comcommodity.regularPayable = new GetRewardList ();
				CopyJsonToReward (dataCommodity ["regular_payable"], comcommodity.regularPayable);
				comcommodity.gettables = new List<GetRewardList> ();
				foreach (KeyValuePair<string, LitJson.JsonData> jsonDataGettable in dataCommodity["gettables"]) {
					GetRewardList gettable = new GetRewardList ();
					CopyJsonToReward (jsonDataGettable.Value, gettable);
					comcommodity.gettables.Add (gettable);
				}
				// The loop removes at most the first entry with a matching id, then the new entry
				// is appended. An updated commodity therefore moves to the end of the list, and
				// one not yet listed is simply added.
				for (int i = 0; i < gameData.commodityList.Count; i++) {
					if (gameData.commodityList [i].id == comcommodity.id) {
						gameData.commodityList.RemoveAt (i);
						break;
					}
				}
				gameData.commodityList.Add (comcommodity);
			}
			// Counts are rebuilt from scratch. Each JSON object key becomes the int id, and
			// Convert.ToInt32 throws if a key is not numeric.
			gameData.shopCommodityCountList = new Dictionary<int, ComcommodityCountList> ();
			foreach (KeyValuePair<string, LitJson.JsonData> jsonData in data["user_commodity_count_list"]) {
				ComcommodityCountList comcommodityCountList = new ComcommodityCountList ();
				comcommodityCountList.id = System.Convert.ToInt32 (jsonData.Key);
				GetInt (ref comcommodityCountList.currentCount, jsonData.Value, "current_count");
				GetInt (ref comcommodityCountList.dailyCount, jsonData.Value, "daily_count");
				GetInt (ref comcommodityCountList.weeklyCount, jsonData.Value, "weekly_count");
				GetInt (ref comcommodityCountList.monthlyCount, jsonData.Value, "monthly_count");
				GetInt (ref comcommodityCountList.lastUpdateUnixtime, jsonData.Value, "last_update_unixtime");
				gameData.shopCommodityCountList.Add (comcommodityCountList.id, comcommodityCountList);
			}

		}
		// The error is also set and logged on success, with code 0.
		SetError ((NetworkSCWebError)SCWebErrorCode, SCWebErrorMessage);
		UnityEngine.Debug.Log ("ERROR CODE=" + SCWebErrorCode + ",MESSAGE=" + SCWebErrorMessage);
		return (NetworkSCWebError)SCWebErrorCode;
	}

}
