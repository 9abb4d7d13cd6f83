/// <summary>
/// ランキング報酬情報の取得。
/// </summary>
public class NwSCWebCmdRankingRewardGet : NwSCWebCmdBase
{
	/// <summary>
	/// Ranking master id given at construction. AddPost copies it into mst_ranking_id.
	/// </summary>
	private int rankingId;
	/// <summary>
	/// Rebuilt on every AddPost call, so it always holds the rankingId value at that moment.
	/// </summary>
	protected InParam         inParam;

	public NwSCWebCmdRankingRewardGet(int rankingId) {
		urlData = new UrlData("/verified/ranking/reward/get", false, true, true, false);
		this.rankingId = rankingId;
	}

	/// <summary>
	/// ハッシュキーテーブル追加。
	/// </summary>
	protected override void AddHkeys() {
	    // No hash keys are added for this request, so the table is left empty.
	    hkeys.Clear();
	}
	
	/// <summary>
	/// POSTするデータを追加
	/// </summary>
	protected override void AddPost() {
		// A fresh InParam on each call means a repeated AddPost builds the body again from
		// rankingId instead of reusing an earlier object.
		inParam = new InParam ();
		inParam.api_param = new ApiParam ();
		inParam.api_param.mst_ranking_id = this.rankingId;
		// The serialized result is kept in json, which is the body this command posts.
		json = SetSCWebData(inParam);
	}
	
	public override Circle.Common.SCWeb.NetworkSCWebError Parse(byte[] bytes) {

		// パケットを復号し、JSONを得る
		LitJson.JsonData jsonData = GetJsonData( bytes , authClass.SharedSecurityKey );
		
		// Response data is read only when the error code is zero. On any other code GameData is
		// left as it was, and the code is just reported below.
		if( SCWebErrorCode == 0 ) {
			Circle.Data.GameData gameData = GameManager.Instance.GameData;
			
			LitJson.JsonData jsonInner = jsonData["data"];
			
			// ランキング報酬リストの取得
			gameData.rankRewardList.Clear ();
			// Both rank lists, the date and the unixtime are reset first. A response without
			// rank_reward_list therefore leaves two empty lists, an empty date string and 0.
			gameData.rankRewardLessList.Clear();
			gameData.rankRewardDate = string.Empty;
			gameData.rankRewardUnixtime = 0;
			if (IsContain (jsonInner, new string[]{"rank_reward_list"})) {
				// rank_reward_list is walked as an object keyed by date. Each pass overwrites the
				// date and unixtime but appends to the lists. With two date keys holding 3 and 2
				// rank_eq entries, rankRewardList ends with 5 entries and the date of the key
				// enumerated last.
				foreach(System.Collections.Generic.KeyValuePair<string, LitJson.JsonData> jsonDate in jsonInner["rank_reward_list"]) {
					// 日付
					gameData.rankRewardDate = jsonDate.Key;
					GetInt(ref gameData.rankRewardUnixtime, jsonDate.Value, new string[]{"ranking_unixtime"});
					
					// ランク報酬リスト
					if (IsContain (jsonDate.Value, new string[]{"rank_eq"})) {
							// rank_eq entries go to rankRewardList. The rank_le block below fills
							// rankRewardLessList with the same fields.
							foreach(LitJson.JsonData jsonRank in jsonDate.Value["rank_eq"]) {
								Circle.Data.RankReward rankReward = new Circle.Data.RankReward();
								GetInt(ref rankReward.rank, jsonRank, new string[]{"rank"});
								GetInt(ref rankReward.colorType, jsonRank, new string[]{"color_type"});
								GetInt(ref rankReward.nextScore, jsonRank, new string[]{"next_score"});
								
								// rewards is cleared with no null check, so RankReward must create
								// that list itself.
								rankReward.rewards.Clear ();
								// gettables is indexed with no IsContain check, so every rank
								// entry is expected to carry it.
								foreach(LitJson.JsonData jsonReward in jsonRank["gettables"]) {
									Circle.Data.GetRewardList reward = new Circle.Data.GetRewardList();
									CopyJsonToReward(jsonReward, reward);
									
									rankReward.rewards.Add (reward);
								}
								gameData.rankRewardList.Add (rankReward);
							}
						}
					if (IsContain (jsonDate.Value, new string[]{"rank_le"})) {
						foreach(LitJson.JsonData jsonRank in jsonDate.Value["rank_le"]) {
							Circle.Data.RankReward rankReward = new Circle.Data.RankReward();
							GetInt(ref rankReward.rank, jsonRank, new string[]{"rank"});
							GetInt(ref rankReward.colorType, jsonRank, new string[]{"color_type"});
							GetInt(ref rankReward.nextScore, jsonRank, new string[]{"next_score"});
							
							rankReward.rewards.Clear ();
							foreach(LitJson.JsonData jsonReward in jsonRank["gettables"]) {
								Circle.Data.GetRewardList reward = new Circle.Data.GetRewardList();
								CopyJsonToReward(jsonReward, reward);
								
								rankReward.rewards.Add (reward);
							}
							gameData.rankRewardLessList.Add (rankReward);
						}
					}

				}
			}
			
			// スコア報酬リストの取得
			gameData.scoreRewardList.Clear ();
			if (IsContain (jsonInner, new string[]{"score_reward_list"})) {
				// Each score entry gets its own reward list, filled the same way as the rank
				// entries.
				foreach(LitJson.JsonData jsonScore in jsonInner["score_reward_list"]) {
					Circle.Data.ScoreReward scoreReward = new Circle.Data.ScoreReward ();
					GetInt(ref scoreReward.score, jsonScore, new string[]{"score"});
					scoreReward.rewards.Clear ();
					foreach(LitJson.JsonData jsonReward in jsonScore["gettables"]) {
						Circle.Data.GetRewardList reward = new Circle.Data.GetRewardList();
						CopyJsonToReward(jsonReward, reward);
						
						scoreReward.rewards.Add (reward);
					}
					gameData.scoreRewardList.Add (scoreReward);
				}
			}

			// ランキング上位のプレイヤー
			gameData.totalAroundList.Clear ();
			if (IsContain (jsonInner, new string[]{"total_around_list"})) {
				foreach(LitJson.JsonData jsonRanker in jsonInner["total_around_list"]) {
					Circle.Data.RankerList ranker = new Circle.Data.RankerList ();
					GetInt(ref ranker.rank, jsonRanker, new string[]{"rank"});
					GetInt(ref ranker.score, jsonRanker, new string[]{"score"});
					// Person details are copied into the peopleDetail object that RankerList
					// already holds, so that object must exist.
					CopyJsonToPeople(jsonRanker, ranker.peopleDetail);
					gameData.totalAroundList.Add (ranker);
				}
			}
		}

		// SetError also runs on success, with code 0.
		SetError((Circle.Common.SCWeb.NetworkSCWebError)SCWebErrorCode, SCWebErrorMessage);
		
		// This is logged on every call, including success.
		UnityEngine.Debug.Log ("ERROR CODE=" + SCWebErrorCode + ",MESSAGE=" + SCWebErrorMessage);
		return (Circle.Common.SCWeb.NetworkSCWebError)SCWebErrorCode;
	}

	public class InParam : NwSCWebData
	{
		public ApiParam api_param;
	}
	
	public class ApiParam
	{
		public int mst_ranking_id;
	}
}
