/*
 * Refreshes currency balances. On success, Parse reads the total, paid and free coin counts and
 * replaces userGameMoneyList with a new dictionary keyed by game money ID.
 */
using System.Collections.Generic;
using LitJson;
using Circle.Common.SCWeb;
using Circle.Data;

/// <summary>
/// 課金通貨の残高とゲーム内通貨(遊玉、イベントポイントなど)を取り直す
/// </summary>
public class NwSCWebCmdMoneyRefresh : NwSCWebCmdBase
{
	public class InParam : NwSCWebData
	{
		public ApiParam api_param;
	}

	public class ApiParam
	{
	}

	public NwSCWebCmdMoneyRefresh()
	{
		urlData = new UrlData("/verified/money/refresh", false, true, true, false);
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
			// All three coin values are read from one nested object named user_money_list.
			GetInt(ref gameData.realMoneyValue, data, "user_money_list", "hasCoins");
			GetInt(ref gameData.realMoneyPaid, data, "user_money_list", "hasPaidCoins");
			GetInt(ref gameData.realMoneyFree, data, "user_money_list", "hasFreeCoins");
			// A new dictionary drops any currency the response no longer lists. If an ID appears
			// twice, the later entry is kept.
			gameData.userGameMoneyList = new Dictionary<string, UserGameMoneyList>();
			foreach (JsonData item in data["user_game_money_list"])
			{
				UserGameMoneyList money = new UserGameMoneyList();
				GetStr(ref money.id, item, "game_money", "mst_game_money_id");
				GetStr(ref money.name, item, "game_money", "name");
				GetStr(ref money.unit, item, "game_money", "unit");
				GetInt(ref money.currentValue, item, "value");
				gameData.userGameMoneyList[money.id] = money;
			}
		}
		SetError((NetworkSCWebError)SCWebErrorCode, SCWebErrorMessage);
		return (NetworkSCWebError)SCWebErrorCode;
	}
}
