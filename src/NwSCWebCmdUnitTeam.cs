/*
 * Three commands that share one flow. The constructor sets the URL and stores the arguments,
 * AddHkeys sends no hash keys, and AddPost wraps the arguments for SetSCWebData. Parse decodes the
 * response with the shared key, then records and logs the error. NwSCWebCmdUnitReinforce and
 * NwSCWebCmdCollectionGet also write their results into GameData on error code 0, while
 * NwSCWebCmdDeckSet only reports the outcome.
 */
using System.Collections.Generic;
using Circle.Common.SCWeb;
using Circle.Data;
using LitJson;
using UnityEngine;

/// <summary>
/// 共鳴: ユニットの共鳴回数を1つ上げ、支払いと獲得を GameData.unitReinforceResult に入れる
/// </summary>
public class NwSCWebCmdUnitReinforce : NwSCWebCmdBase
{
	private int mstUnitId;

	protected NwSCWebCmdUnitReinforce.InParam inParam;

	public NwSCWebCmdUnitReinforce(int mstUnitId)
	{
		this.urlData = new NwSCWebCmdBase.UrlData("/verified/card/reinforce", false, true, true, false);
		// The unit ID is later sent under the key mst_card_id.
		this.mstUnitId = mstUnitId;
	}

	protected override void AddHkeys()
	{
		this.hkeys.Clear();
	}

	protected override void AddPost()
	{
		this.inParam = new NwSCWebCmdUnitReinforce.InParam();
		this.inParam.api_param = new NwSCWebCmdUnitReinforce.ApiParam();
		this.inParam.api_param.mst_card_id = this.mstUnitId;
		this.json = this.SetSCWebData(this.inParam);
	}

	public override NetworkSCWebError Parse(byte[] bytes)
	{
		JsonData jsonData = base.GetJsonData(bytes, this.authClass.SharedSecurityKey);
		if (this.SCWebErrorCode == 0)
		{
			GameData gameData = GameManager.Instance.GameData;
			// A fresh result replaces the previous one only on success, so a failed call keeps the
			// last result.
			gameData.unitReinforceResult = new UnitReinforceResult();
			JsonData result = jsonData["data"]["reinforce_card_result"];
			// pay_results go to payResultList and get_results go to getResults, each in response
			// order.
			foreach (JsonData item in result["pay_results"])
			{
				gameData.unitReinforceResult.payResultList.Add(this.CopyJsonToReward(item, new GetRewardList()));
			}
			foreach (JsonData item in result["get_results"])
			{
				gameData.unitReinforceResult.getResults.Add(this.CopyJsonToReward(item, new GetRewardList()));
			}
		}
		base.SetError((NetworkSCWebError)this.SCWebErrorCode, this.SCWebErrorMessage);
		Debug.Log("ERROR CODE=" + this.SCWebErrorCode + ",MESSAGE=" + this.SCWebErrorMessage);
		return (NetworkSCWebError)this.SCWebErrorCode;
	}

	public class InParam : NwSCWebData
	{
		public NwSCWebCmdUnitReinforce.ApiParam api_param;
	}

	public class ApiParam
	{
		public int mst_card_id;
	}
}

/// <summary>
/// チーム保存: チーム番号（1始まり）と6体のユニットIDを送る
/// </summary>
public class NwSCWebCmdDeckSet : NwSCWebCmdBase
{
	private int deckNo;
	private int[] mstCardIds;

	protected NwSCWebCmdDeckSet.InParam inParam;

	public NwSCWebCmdDeckSet(int deckNo, int[] mstCardIds)
	{
		this.urlData = new NwSCWebCmdBase.UrlData("/verified/deck/set", false, true, true, false);
		this.deckNo = deckNo;
		// The array is stored by reference, so any change the caller makes before AddPost runs is
		// what gets sent. Its length is not checked here.
		this.mstCardIds = mstCardIds;
	}

	protected override void AddHkeys()
	{
		this.hkeys.Clear();
	}

	protected override void AddPost()
	{
		this.inParam = new NwSCWebCmdDeckSet.InParam();
		this.inParam.api_param = new NwSCWebCmdDeckSet.ApiParam();
		this.inParam.api_param.deck_no = this.deckNo;
		this.inParam.api_param.mst_card_ids = this.mstCardIds;
		this.json = this.SetSCWebData(this.inParam);
	}

	public override NetworkSCWebError Parse(byte[] bytes)
	{
		// Only the error fields are read; the saved team is not copied back into local data.
		base.GetJsonData(bytes, this.authClass.SharedSecurityKey);
		base.SetError((NetworkSCWebError)this.SCWebErrorCode, this.SCWebErrorMessage);
		Debug.Log("ERROR CODE=" + this.SCWebErrorCode + ",MESSAGE=" + this.SCWebErrorMessage);
		return (NetworkSCWebError)this.SCWebErrorCode;
	}

	public class InParam : NwSCWebData
	{
		public NwSCWebCmdDeckSet.ApiParam api_param;
	}

	public class ApiParam
	{
		public int deck_no;
		public int[] mst_card_ids;
	}
}

/// <summary>
/// 図鑑: 入手したことのあるユニットIDを GameData.collectionList に入れる
/// </summary>
public class NwSCWebCmdCollectionGet : NwSCWebCmdBase
{
	protected NwSCWebCmdCollectionGet.InParam inParam;

	public NwSCWebCmdCollectionGet()
	{
		this.urlData = new NwSCWebCmdBase.UrlData("/verified/collection/get", false, true, true, false);
	}

	protected override void AddHkeys()
	{
		this.hkeys.Clear();
	}

	protected override void AddPost()
	{
		this.inParam = new NwSCWebCmdCollectionGet.InParam();
		this.inParam.api_param = new NwSCWebCmdCollectionGet.ApiParam();
		this.json = this.SetSCWebData(this.inParam);
	}

	public override NetworkSCWebError Parse(byte[] bytes)
	{
		JsonData jsonData = base.GetJsonData(bytes, this.authClass.SharedSecurityKey);
		if (this.SCWebErrorCode == 0)
		{
			// A new list is built and stored only on success, so an error leaves the previous
			// collection in place.
			List<int> collectionList = new List<int>();
			foreach (JsonData id in jsonData["data"]["collection_card_ids"])
			{
				// Each element is cast directly to int.
				collectionList.Add((int)id);
			}
			GameManager.Instance.GameData.collectionList = collectionList;
		}
		base.SetError((NetworkSCWebError)this.SCWebErrorCode, this.SCWebErrorMessage);
		Debug.Log("ERROR CODE=" + this.SCWebErrorCode + ",MESSAGE=" + this.SCWebErrorMessage);
		return (NetworkSCWebError)this.SCWebErrorCode;
	}

	public class InParam : NwSCWebData
	{
		public NwSCWebCmdCollectionGet.ApiParam api_param;
	}

	public class ApiParam
	{
	}
}
