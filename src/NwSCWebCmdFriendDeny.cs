/*
 * Rejects a friend request from fromTrnUserId through "/verified/friend/request/deny". AddPost
 * sends that id as api_param.from_trn_user_id. When the error code is exactly 0, Parse stores the
 * outcome from result.result, refreshes any returned detail lists and then calls
 * CopyDetailToFriendList. The error is then set, logged and returned.
 */
using Circle.Common.SCWeb;
using Circle.Data;
using LitJson;

public class NwSCWebCmdFriendDeny : NwSCWebCmdFriendBase
{
	
	private					int						fromTrnUserId;
	
	protected InParam inParam;
	
	public NwSCWebCmdFriendDeny(int fromTrnUserId)
	{
		urlData = new UrlData("/verified/friend/request/deny", false, true, true, false);
		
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
		
		// Any nonzero code skips the GameData update entirely.
		if(0 == SCWebErrorCode)
		{
			GameData			gameData			= GameManager.Instance.GameData;
			JsonData			data				= res["data"];
			
			// There is no fallback path here: if result.result is absent, friendRequestResult is
			// left as GetInt leaves it.
			GetInt(ref gameData.friendRequestResult, data, new string[] { "result", "result" });
			// Each list is read only when its key exists, so missing lists keep their old
			// contents.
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
			// Placed after the list reads so it uses the refreshed details.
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
