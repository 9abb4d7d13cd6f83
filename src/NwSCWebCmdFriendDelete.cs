/*
 * Removes the friend friendTrnUserId through "/verified/friend/delete", sending the id as
 * api_param.friend_trn_user_id. Parse handles only error code 0. It reads the outcome from
 * result.result, falling back to friend_result.result, refreshes any detail lists present in the
 * reply and then calls CopyDetailToFriendList so GameData reflects the removal.
 */
using Circle.Common.SCWeb;
using Circle.Data;
using LitJson;

public class NwSCWebCmdFriendDelete : NwSCWebCmdFriendBase
{
	private					int						friendTrnUserId;
	
	protected InParam		inParam;
	
	public NwSCWebCmdFriendDelete(int friendTrnUserId)
	{
		urlData = new UrlData("/verified/friend/delete", false, true, true, false);
		
		this.friendTrnUserId = friendTrnUserId;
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
		inParam.api_param.friend_trn_user_id               = friendTrnUserId;
		json = SetSCWebData(inParam);
	}
	
	public override NetworkSCWebError Parse(byte[] bytes)
	{
		JsonData res = GetJsonData(bytes, authClass.SharedSecurityKey);
		
		if(0 == SCWebErrorCode)
		{
			GameData			gameData			= GameManager.Instance.GameData;
			JsonData			data				= res["data"];
			
			// GetInt's bool return value tells whether result.result was read, and that decides
			// the fallback below.
			bool isResult 							= GetInt(ref gameData.friendRequestResult, data, new string[] { "result", "result" });
			// For example, a reply holding only friend_result.result makes the first read return
			// false, and the second read supplies friendRequestResult.
			if (!isResult)
			{
				GetInt(ref gameData.friendRequestResult, data, new string[] { "friend_result", "result" });
			}
			// Only lists present in the reply are rebuilt; the others stay as they were.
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
			// Called after the three list reads so it works on the updated details.
			CopyDetailToFriendList();
		}
		// Runs for failures too, so callers always get the error state and the returned code.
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
		public int				friend_trn_user_id; 
	}
}
