/*
 * Refreshes owned supplies. Parse collects them into a local list and stores it in
 * GameData.userSupplyList only on success, so a failed call keeps the old list.
 */
using System.Collections.Generic;
using LitJson;
using Circle.Common.SCWeb;
using Circle.Data;

/// <summary>
/// 所持している支給品を取り直す
/// </summary>
public class NwSCWebCmdSupplyRefresh : NwSCWebCmdBase
{
	public class InParam : NwSCWebData
	{
		public ApiParam api_param;
	}

	public class ApiParam
	{
	}

	public NwSCWebCmdSupplyRefresh()
	{
		urlData = new UrlData("/verified/supply/refresh", false, true, true, false);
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
			List<SupplyList> supplies = new List<SupplyList>();
			foreach (JsonData item in json["data"]["user_supply_list"])
			{
				SupplyList supply = new SupplyList();
				// ID, name and comment come from the nested supply object, while the count comes
				// from the entry itself.
				GetInt(ref supply.id, item, "supply", "mst_supply_id");
				GetStr(ref supply.name, item, "supply", "name");
				GetStr(ref supply.comment, item, "supply", "comment");
				GetInt(ref supply.currentValue, item, "value");
				supplies.Add(supply);
			}
			GameManager.Instance.GameData.userSupplyList = supplies;
		}
		SetError((NetworkSCWebError)SCWebErrorCode, SCWebErrorMessage);
		return (NetworkSCWebError)SCWebErrorCode;
	}
}
