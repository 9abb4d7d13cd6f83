/*
 * Accepts a friend request from fromTrnUserId through "/verified/friend/request/allow". AddPost
 * sends that id as api_param.from_trn_user_id. Parse works only when the error code is exactly 0:
 * it stores the result code and whichever of the three detail lists came back into the shared
 * GameData, then calls CopyDetailToFriendList. The error is recorded and logged on every path.
 */
using Circle.Common.SCWeb;
using Circle.Data;
using LitJson;

public class NwSCWebCmdFriendAllow : NwSCWebCmdFriendBase
{
	
	private					int						fromTrnUserId;
	
	protected InParam inParam;
	
	public NwSCWebCmdFriendAllow(int fromTrnUserId)
	{
		urlData = new UrlData("/verified/friend/request/allow", false, true, true, false);
		
		this.fromTrnUserId = fromTrnUserId;
	}
	
	protected override void AddHkeys()
	{
		hkeys.Clear();
	}
	
	protected override void AddPost()
	{
		//入力
		inParam                           = new InParam();
		inParam.api_param                 = new ApiParam();
		inParam.api_param.from_trn_user_id               = fromTrnUserId;
		json = SetSCWebData(inParam);
	}
	
	public override NetworkSCWebError Parse(byte[] bytes)
	{
		JsonData res = GetJsonData(bytes, authClass.SharedSecurityKey);
		
		if(0 == SCWebErrorCode)
		{
			GameData			gameData			= GameManager.Instance.GameData;
			JsonData			data				= res["data"];
			
			// The outcome is read from data.result.result into friendRequestResult.
			GetInt(ref gameData.friendRequestResult, data, new string[] { "result", "result" });
			// Each list is refreshed only when its key is present, so a missing list keeps its
			// earlier contents.
			if (IsContain(data, new string[] { "friend_detail_list" }))
			{
				GetFriendDetailList(gameData.friendDetailList, data["friend_detail_list"], false);
			}
			if (IsContain(data, new string[] { "friend_request_detail_list" }))
			{
				GetRequestDetailList(gameData.friendRequestDetailList, data["friend_request_detail_list"]);
			}
			if (IsContain(data, new string[] { "friend_requested_detail_list" }))
			{
				GetRequestDetailList(gameData.friendRequestedDetailList, data["friend_requested_detail_list"]);
			}
			// Runs after all three lists are read, so it sees the updated data.
			CopyDetailToFriendList();
		}
		SetError((NetworkSCWebError)SCWebErrorCode, SCWebErrorMessage);
		UnityEngine.Debug.Log("ERROR CODE="+SCWebErrorCode+",MESSAGE="+SCWebErrorMessage);
		return (NetworkSCWebError)SCWebErrorCode;
	}
	public class InParam : NwSCWebData
	{
		public ApiParam			api_param;
	}
	
	public class ApiParam
	{
		public int				from_trn_user_id; 
	}
}
