using Circle.Common.SCWeb;
using Circle.Data;
using LitJson;
using UnityEngine;

/// <summary>
/// ゲーム内通貨の所持数を GameData.userGameMoneyList に入れ直す
/// </summary>
public class NwSCWebCmdMoneyRefresh : NwSCWebCmdBase
{
	protected NwSCWebCmdMoneyRefresh.InParam inParam;

	public NwSCWebCmdMoneyRefresh()
	{
		this.urlData = new NwSCWebCmdBase.UrlData("/verified/user/game_money/refresh", false, true, true, false);
	}

	protected override void AddHkeys()
	{
		this.hkeys.Clear();
	}

	protected override void AddPost()
	{
		this.inParam = new NwSCWebCmdMoneyRefresh.InParam();
		this.inParam.api_param = new NwSCWebCmdMoneyRefresh.ApiParam();
		this.json = this.SetSCWebData(this.inParam);
	}

	public override NetworkSCWebError Parse(byte[] bytes)
	{
		JsonData jsonData = base.GetJsonData(bytes, this.authClass.SharedSecurityKey);
		if (this.SCWebErrorCode == 0)
		{
			GameData gameData = GameManager.Instance.GameData;
			gameData.userGameMoneyList.Clear();
			foreach (JsonData item in jsonData["data"]["user_game_money_list"])
			{
				UserGameMoneyList money = new UserGameMoneyList();
				this.GetStr(ref money.id, item, "game_money", "mst_game_money_id");
				this.GetStr(ref money.name, item, "game_money", "name");
				this.GetStr(ref money.unit, item, "game_money", "unit");
				this.GetStr(ref money.comment, item, "game_money", "comment");
				this.GetInt(ref money.currentValue, item, "value");
				gameData.userGameMoneyList[money.id] = money;
			}
		}
		base.SetError((NetworkSCWebError)this.SCWebErrorCode, this.SCWebErrorMessage);
		Debug.Log("ERROR CODE=" + this.SCWebErrorCode + ",MESSAGE=" + this.SCWebErrorMessage);
		return (NetworkSCWebError)this.SCWebErrorCode;
	}

	public class InParam : NwSCWebData
	{
		public NwSCWebCmdMoneyRefresh.ApiParam api_param;
	}

	public class ApiParam
	{
	}
}
