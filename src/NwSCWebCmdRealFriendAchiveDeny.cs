/// <summary>
/// 実績開放拒否。
/// </summary>
public class NwSCWebCmdRealFriendAchiveDeny : NwSCWebCmdFriendBase
{
	/// <summary>
	/// Stored at construction and copied into the request body by AddPost.
	/// </summary>
	private int userId;
	protected InParam    inParam;

	/// <summary>
	/// The user id is sent as from_trn_user_id, the sender of the request being denied.
	/// </summary>
	public NwSCWebCmdRealFriendAchiveDeny(int userId)
	{
		urlData = new UrlData("/verified/realfriend/achivements/deny", false, true, true, false);
		this.userId = userId;
	}

	/// <summary>
	/// ハッシュキーテーブル追加。
	/// </summary>
	protected override void AddHkeys()
	{
		// hkeys stays empty for this command.
		hkeys.Clear ();
	}
	
	/// <summary>
	/// POSTするデータを追加。
	/// </summary>
	protected override void AddPost()
	{
		// A new InParam per call keeps the body in step with userId.
		inParam = new InParam ();
		inParam.api_param = new ApiParam ();
		inParam.api_param.from_trn_user_id = userId;
		json = SetSCWebData(inParam);
	}
	
	public override Circle.Common.SCWeb.NetworkSCWebError Parse(byte[] bytes)
	{
		// パケットを復号し、JSONを得る
		LitJson.JsonData jsonData = GetJsonData(bytes , authClass.SharedSecurityKey);
		
		// Data is read only for a zero error code. Any other code skips straight to SetError, so
		// GameData is not updated by this call.
		if (SCWebErrorCode == 0) {
			Circle.Data.GameData gameData = GameManager.Instance.GameData;

			LitJson.JsonData jsonInner = jsonData["data"];

			// リアルフレンド詳細情報リストの取得
			if (IsContain (jsonInner, new string[]{"real_friend_detail_list"}))
			{
				 // Each list helper runs only when its key is present. The true flag is shared
				 // with the other achievement commands and Refresh, while the request commands
				 // pass false.
				 GetFriendDetailList(gameData.realFriendDetailList, jsonInner["real_friend_detail_list"], true);
			}

			// リアルフレンド詳細情報(リクエスト)リストの取得
			if (IsContain (jsonInner, new string[]{"real_friend_request_detail_list"}))
			{
				 GetRequestDetailList(gameData.realFriendRequestDetailList, jsonInner["real_friend_request_detail_list"]);
			}

			// リアルフレンド詳細情報(リクエスト)リストの取得
			if (IsContain (jsonInner, new string[]{"real_friend_requested_detail_list"}))
			{
				 GetRequestDetailList(gameData.realFriendRequestedDetailList, jsonInner["real_friend_requested_detail_list"]);
			}

			// 実績解除上限
			GetInt(ref gameData.realFriendAchivementLimit, jsonInner, new string[]{"real_friend_achivement_limit"});

			// 実績解除進捗
			GetInt(ref gameData.realFriendAchivementProgress, jsonInner, new string[]{"real_friend_achivement_progress"});

			// Called after every list and counter above has been read, so it sees this response's
			// values.
			CopyDetailToRealFriendList ();
		}
		
		// Runs for every code, including 0. The log line and the return use the same code.
		SetError((Circle.Common.SCWeb.NetworkSCWebError)SCWebErrorCode, SCWebErrorMessage);
		
		UnityEngine.Debug.Log ("ERROR CODE=" + SCWebErrorCode + ",MESSAGE=" + SCWebErrorMessage);
		return (Circle.Common.SCWeb.NetworkSCWebError)SCWebErrorCode;
	}

	public class InParam : NwSCWebData
	{
		public   ApiParam api_param;
	}
	
	public class ApiParam
	{
		public int    from_trn_user_id;
	}
}
