/*
 * Refreshes shop data. On success, Parse builds the shop list and the event A exchange list with
 * the shared GetCommodities. It also replaces the purchase-count dictionary in GameData.
 */
using System.Collections.Generic;
using LitJson;
using Circle.Common.SCWeb;
using Circle.Data;

/// <summary>
/// ショップの商品一覧、イベントA交換所の商品一覧、購入回数を取り直す
/// </summary>
public class NwSCWebCmdShopRefresh : NwSCWebCmdBase
{
	public class InParam : NwSCWebData
	{
		public ApiParam api_param;
	}

	public class ApiParam
	{
	}

	public NwSCWebCmdShopRefresh()
	{
		urlData = new UrlData("/verified/shop/refresh", false, true, true, false);
	}

	protected override void AddHkeys()
	{
		hkeys.Clear();
	}

	protected override void AddPost()
	{
		InParam inParam = new InParam();
		inParam.api_param = new ApiParam();
		json = SetSCWebData(inParam);
	}

	public override NetworkSCWebError Parse(byte[] bytes)
	{
		JsonData json = GetJsonData(bytes, authClass.SharedSecurityKey);
		if (SCWebErrorCode == (int)NetworkSCWebError.NoError)
		{
			GameData gameData = GameManager.Instance.GameData;
			JsonData data = json["data"];
			gameData.commodityList = GetCommodities(data["commodity_list"]);
			gameData.eventAExchangeList = GetCommodities(data["event_a_exchange_list"]);
			gameData.shopCommodityCountList = new Dictionary<int, ComcommodityCountList>();
			// user_commodity_count_list is read as a JSON object whose property names are
			// commodity IDs. Each name is converted to int, so a non-numeric name makes
			// Convert.ToInt32 throw.
			foreach (KeyValuePair<string, JsonData> count in data["user_commodity_count_list"])
			{
				ComcommodityCountList countList = new ComcommodityCountList();
				countList.id = System.Convert.ToInt32(count.Key);
				GetInt(ref countList.currentCount, count.Value, "current_count");
				GetInt(ref countList.lastUpdateUnixtime, count.Value, "last_update_unixtime");
				// Unlike the indexer, Add throws if the same ID is inserted twice.
				gameData.shopCommodityCountList.Add(countList.id, countList);
			}
		}
		SetError((NetworkSCWebError)SCWebErrorCode, SCWebErrorMessage);
		return (NetworkSCWebError)SCWebErrorCode;
	}

	List<ComcommodityList> GetCommodities(JsonData list)
	{
		List<ComcommodityList> commodities = new List<ComcommodityList>();
		foreach (JsonData item in list)
		{
			ComcommodityList commodity = new ComcommodityList();
			GetInt(ref commodity.id, item, "mst_commodity_id");
			GetInt(ref commodity.commodityType, item, "commodity_type");
			GetStr(ref commodity.name, item, "name");
			GetStr(ref commodity.comment, item, "comment");
			GetInt(ref commodity.stock, item, "stock");
			// payable is a single reward object, unlike gettables below.
			commodity.payable = CopyJsonToReward(item["payable"], new GetRewardList());
			// gettables is iterated as an object; only the values are kept and the keys are
			// dropped.
			foreach (KeyValuePair<string, JsonData> gettable in item["gettables"])
			{
				commodity.gettables.Add(CopyJsonToReward(gettable.Value, new GetRewardList()));
			}
			commodities.Add(commodity);
		}
		return commodities;
	}
}
