/*
 * Sends a direct friend request to toTrnUserId through "/verified/friend/request/direct", with the
 * id as api_param.to_trn_user_id. On error code 0, Parse reads two separate outcomes, one for
 * sending and one for allowing, into GameData. It then refreshes any detail lists present and
 * calls CopyDetailToFriendList. The error is set, logged and returned on every path.
 */
using Circle.Common.SCWeb;
using Circle.Data;
using LitJson;

public class NwSCWebCmdFriendDirect : NwSCWebCmdFriendBase
{
	
	private					int						toTrnUserId;
	
	protected InParam inParam;
	
	public NwSCWebCmdFriendDirect(int toTrnUserId)
	{
		urlData = new UrlData("/verified/friend/request/direct", false, true, true, false);
		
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
			
			// The send outcome comes from friend_result_send.result; result.result is not read by
			// this command.
			GetInt(ref gameData.friendRequestResult, data, new string[] { "friend_result_send", "result" });
			// The allow outcome has its own field, friendRequestAllowResult, so the two results do
			// not overwrite each other.
			GetInt(ref gameData.friendRequestAllowResult, data, new string[] { "friend_result_allow", "result" });
			// Absent lists are skipped and keep their earlier contents.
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
			// Runs after the list updates so that the copy reflects the new details.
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
