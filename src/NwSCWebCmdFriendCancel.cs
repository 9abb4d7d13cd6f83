/*
 * Cancels a friend request to toTrnUserId through "/verified/friend/request/cancel". AddPost sends
 * the id as api_param.to_trn_user_id. When the error code is 0, Parse reads the outcome into
 * GameData.friendRequestResult, refreshes whichever detail lists are present and then calls
 * CopyDetailToFriendList. The error code is set, logged and returned whatever the outcome.
 */
using Circle.Common.SCWeb;
using Circle.Data;
using LitJson;

public class NwSCWebCmdFriendCancel : NwSCWebCmdFriendBase
{
	
	private					int						toTrnUserId;
	
	protected InParam inParam;
	
	public NwSCWebCmdFriendCancel(int toTrnUserId)
	{
		urlData = new UrlData("/verified/friend/request/cancel", false, true, true, false);
		
		this.toTrnUserId = toTrnUserId;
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
		inParam.api_param.to_trn_user_id               = toTrnUserId;
		json = SetSCWebData(inParam);
	}
	
	public override NetworkSCWebError Parse(byte[] bytes)
	{
		JsonData res = GetJsonData(bytes, authClass.SharedSecurityKey);
		
		if(0 == SCWebErrorCode)
		{
			GameData			gameData			= GameManager.Instance.GameData;
			JsonData			data				= res["data"];
			
			// The outcome may sit under one of two paths: result.result is tried first.
			bool isResult 							= GetInt(ref gameData.friendRequestResult, data, new string[] { "result", "result" });
			// If GetInt reports false for result.result, the code is taken from
			// friend_result.result instead.
			if (!isResult)
			{
				GetInt(ref gameData.friendRequestResult, data, new string[] { "friend_result", "result" });
			};
			// Lists whose keys are absent are not touched and keep their previous contents.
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
			// Must follow the list updates so that the copy uses the fresh details.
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
		public int				to_trn_user_id; 
	}
}
