/*
 * Sends a list of user ids to "/verified/firstlook/check" and rebuilds GameManager's
 * GameData.firstlookList from the reply. The constructor copies the ids, AddPost serializes an
 * empty request with SetSCWebData and then splices the id list into it, and Parse decodes the
 * response with the shared security key. One FirstLookData is produced per returned result entry.
 */
using System.Collections.Generic;
using Circle.Common.SCWeb;
using Circle.Data;
using LitJson;

public class NwSCWebCmdFirstlookCheck : NwSCWebCmdBase
{
	private int trnUserDeckId;
	private List<int>				userList				= null;

	protected InParam inParam;
	
	public NwSCWebCmdFirstlookCheck(List<int> userList)
	{
		urlData = new UrlData("/verified/firstlook/check", false, true, true, false);
		
		// Copying element by element means later changes to the caller's list do not alter what
		// this command sends.
		this.userList = new List<int>();
		if(0 < userList.Count)
		{
			foreach(int userId in userList)
			{
				this.userList.Add(userId);
			}
		}
	}
	
	protected override void AddHkeys()
	{
		hkeys.Clear();
	}
	
	protected override void AddPost()
	{
		//入力
		inParam               = new InParam();
		inParam.api_param     = new ApiParam();
		
		json = SetSCWebData(inParam);
		JsonData data = JsonMapper.ToObject(json);
		// The ids go out as a JSON object keyed by position rather than as an array, e.g. [12, 34]
		// becomes {"0":12,"1":34}.
		JsonData targetUserList = new JsonData();
		targetUserList.SetJsonType(JsonType.Object);
		int listIndex = 0;
		foreach(int userId in userList)
		{
			targetUserList[listIndex.ToString()] = userId;
			listIndex++;
		}
		// ApiParam has no fields, so the list is added to the already serialized JSON instead of
		// being mapped from the class.
		data["api_param"]["target_trn_user_id_list"] = targetUserList;
		json = JsonMapper.ToJson(data);
		UnityEngine.Debug.LogWarning("firstlook JSON: =" + JsonMapper.ToJson(data["api_param"]));
	}

	public override NetworkSCWebError Parse(byte[] bytes)
	{
		JsonData res = GetJsonData(bytes, authClass.SharedSecurityKey);
		
		// Any non-negative code is treated as success here, not only zero.
		if(0 <= SCWebErrorCode)
		{
			GameData			gameData			= GameManager.Instance.GameData;
			// The list is replaced before the "data" check, so a reply without "data" leaves it
			// empty rather than keeping earlier results.
			gameData.firstlookList = new List<FirstLookData>();
			// resultがある場合は、解析
			if (IsContain(res, new string[] { "data" }))
			{
				JsonData data    = res["data"];
				// Only the values of the result entries are read; their keys are ignored.
				foreach(KeyValuePair<string, JsonData> item in data["result"])
				{
					FirstLookData firstLookData = new FirstLookData();
					GetInt(ref firstLookData.trnUserId, 	item.Value, new string[] {"target_trn_user_id"});
					GetBool(ref firstLookData.firstlookFlg,	item.Value, new string[] {"firstlook_flg"});
					GetBool(ref firstLookData.beginnerFlg,	item.Value, new string[] {"beginner_flg"});
					gameData.firstlookList.Add(firstLookData);
				}
			}
		}
		SetError((NetworkSCWebError)SCWebErrorCode, SCWebErrorMessage);
		return (NetworkSCWebError)SCWebErrorCode;
	}
	
	public class InParam : NwSCWebData
	{
		public ApiParam			api_param;
	}
	
	public class ApiParam
	{
	}
}
