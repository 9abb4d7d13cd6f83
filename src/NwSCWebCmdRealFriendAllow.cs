/// <summary>
/// リアルフレンド申請承認
/// </summary>
public class NwSCWebCmdRealFriendAllow : NwSCWebCmdFriendBase
{
	/// <summary>
	/// Id of the user who sent the request. It is sent as from_trn_user_id.
	/// </summary>
	private int fromTrnUserId;
	protected InParam    inParam;

	public NwSCWebCmdRealFriendAllow(int fromTrnUserId)
	{
		urlData = new UrlData("/verified/realfriend/request/allow", false, true, true, false);
		this.fromTrnUserId = fromTrnUserId;
	}

	/// <summary>
	/// ハッシュキーテーブル追加。
	/// </summary>
	protected override void AddHkeys()
	{
		// No hash keys are added for this command.
		hkeys.Clear ();
	}
	
	/// <summary>
	/// POSTするデータを追加。
	/// </summary>
	protected override void AddPost()
	{
		// New body per AddPost, built from fromTrnUserId.
		inParam = new InParam ();
		inParam.api_param = new ApiParam ();
		inParam.api_param.from_trn_user_id = fromTrnUserId;
		json = SetSCWebData(inParam);
	}
	
	public override Circle.Common.SCWeb.NetworkSCWebError Parse(byte[] bytes)
	{

		// パケットを復号し、JSONを得る
		LitJson.JsonData jsonData = GetJsonData(bytes , authClass.SharedSecurityKey);
		
		// Parsing happens only on a zero error code. Otherwise GameData is not changed here.
		if (SCWebErrorCode == 0) {
			Circle.Data.GameData gameData = GameManager.Instance.GameData;
			
			// The request result is read first, using the key array real_friend_result then
			// result, before any list.
			LitJson.JsonData jsonInner = jsonData["data"];

            // リアルフレンド申請結果
			GetInt(ref gameData.friendRequestResult, jsonInner, new string[]{"real_friend_result","result"});

			// リアルフレンド詳細情報リストの取得
			if (IsContain (jsonInner, new string[]{"real_friend_detail_list"}))
			{
				 // Unlike the achievement commands, false is passed here. Each list is updated
				 // only when its key is present.
				 GetFriendDetailList(gameData.realFriendDetailList, jsonInner["real_friend_detail_list"], false);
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

			// Runs after the result and the lists, so it sees this response's data.
			CopyDetailToRealFriendList ();
		}
		
		// Reached for every code, including 0, which is also logged and returned.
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
		public   int from_trn_user_id;
	}
}
