/*
 * Refreshes event and quest state; the request itself is empty. On success, Parse rebuilds the
 * chapter dictionaries through GetChapters and compares the event A chapter before and after the
 * rebuild to set eventAPreStageNo. It then replaces the player's raid, the help list, rankings and
 * event A score rewards, and updates action points by ID. All results go into GameManager.Instance
 * and its GameData; on an error code, Parse changes nothing there and only calls SetError.
 */
using System.Collections.Generic;
using LitJson;
using Circle.Common.SCWeb;
using Circle.Data;

/// <summary>
/// 開催中のイベント(曜日、A、B、C)のチャプター、通常クエストのチャプター(エリア付き)、レイドと救援一覧、
/// ランキング、イベントAのスコア報酬、行動体力を取り直す
/// </summary>
public class NwSCWebCmdEventRefresh : NwSCWebCmdRaidBase
{
	public class InParam : NwSCWebData
	{
		public ApiParam api_param;
	}

	public class ApiParam
	{
	}

	public NwSCWebCmdEventRefresh()
	{
		urlData = new UrlData("/verified/event/refresh", false, true, true, false);
	}

	protected override void AddHkeys()
	{
		hkeys.Clear();
	}

	protected override void AddPost()
	{
		InParam inParam = new InParam();
		inParam.api_param = new ApiParam();
		json = SetSCWebData(inParam);
	}

	public override NetworkSCWebError Parse(byte[] bytes)
	{
		JsonData json = GetJsonData(bytes, authClass.SharedSecurityKey);
		if (SCWebErrorCode == (int)NetworkSCWebError.NoError)
		{
			GameManager manager = GameManager.Instance;
			GameData gameData = manager.GameData;
			JsonData data = json["data"];
			GetStr(ref gameData.trnUserId, data, "trn_user_id");
			// WeekChapterType is held on the manager itself, not on GameData.
			GetStr(ref manager.WeekChapterType, data, "week_chapter_type");

			// イベントAの先頭のステージが進んでいたら、前のステージから歩く
			ChapterList lastA = manager.EventAChapter();
			// EventAChapter is read just before and just after the lists are rebuilt, so lastA and
			// nowA compare old and new data. The four event lists share this new dictionary, so it
			// collects week, A, B and C chapters together. Normal chapters go into a throwaway
			// dictionary and are kept only in chapterList.
			gameData.eventChapterList = new Dictionary<string, ChapterList>();
			gameData.eventWeekChapterList = GetChapters(data["week_chapter_list"], gameData.eventChapterList);
			gameData.eventAChapterList = GetChapters(data["event_a_chapter_list"], gameData.eventChapterList);
			gameData.eventBChapterList = GetChapters(data["event_b_chapter_list"], gameData.eventChapterList);
			gameData.eventCChapterList = GetChapters(data["event_c_chapter_list"], gameData.eventChapterList);
			gameData.chapterList = GetChapters(data["chapter_list"], new Dictionary<string, ChapterList>());
			ChapterList nowA = manager.EventAChapter();
			// Example: the same chapter, whose first quest number was 3 and is now 5, gives
			// eventAPreStageNo 4. A different chapter or a number that did not rise leaves the
			// field unchanged.
			if (lastA != null && nowA != null && lastA.mstChapterId == nowA.mstChapterId && nowA.quest[0].questNo > lastA.quest[0].questNo)
			{
				gameData.eventAPreStageNo = nowA.quest[0].questNo - 1;
			}

			// 自分のレイドが新しく見つかっていれば救援依頼を出せる
			long lastRaidId = gameData.userRaid.trnUserRaidId;
			// The old raid ID is captured before userRaid is replaced, so the new raid can be
			// compared with it.
			gameData.userRaid = new RaidDetail();
			// Without user_raid, userRaid stays an empty RaidDetail and SendRelief is left
			// untouched.
			if (IsContain(data, "user_raid"))
			{
				CopyJsonToRaid(data["user_raid"], gameData.userRaid);
				// The flag is only raised here, never lowered, so once true it stays true until
				// other code clears it.
				manager.SendRelief |= gameData.userRaid.trnUserRaidId != lastRaidId;
			}
			// The raid result data refers to the same object as userRaid, not to a copy.
			gameData.raidQuestResultData.raidDetail = gameData.userRaid;
			gameData.raidHelpList = new List<RaidHelpList>();
			foreach (JsonData item in data["raid_help_list"])
			{
				RaidHelpList help = new RaidHelpList();
				GetInt(ref help.orderNo, item, "order_no");
				GetInt(ref help.fromTrnUserId, item, "from_trn_user_id");
				GetInt(ref help.friendFlg, item, "friend_flg");
				CopyJsonToRaid(item["user_raid"], help.userRaid);
				// The help entry's raid ID is taken from the raid parsed just above.
				help.fromTrnUserRaidId = help.userRaid.trnUserRaidId;
				gameData.raidHelpList.Add(help);
			}

			gameData.enableRankingList = new List<EnableRankingList>();
			foreach (JsonData item in data["enable_ranking_list"])
			{
				EnableRankingList ranking = new EnableRankingList();
				GetInt(ref ranking.rankingId, item, "mst_ranking_id");
				GetStr(ref ranking.name, item, "name");
				GetInt(ref ranking.totalScore, item, "total_score");
				gameData.enableRankingList.Add(ranking);
			}
			gameData.eventAScoreRewardList = new List<ScoreReward>();
			foreach (JsonData item in data["event_a_score_reward_list"])
			{
				ScoreReward reward = new ScoreReward();
				GetInt(ref reward.score, item, "score");
				foreach (JsonData gettable in item["gettables"])
				{
					reward.rewards.Add(CopyJsonToReward(gettable, new GetRewardList()));
				}
				gameData.eventAScoreRewardList.Add(reward);
			}

			// The action point dictionary is not cleared. Entries are overwritten by ID, and IDs
			// missing from the response keep their old values.
			foreach (JsonData item in data["user_action_point_list"])
			{
				UserActionPointList point = new UserActionPointList();
				// id and mstActionPointId both come from mst_action_point_id, so the dictionary
				// key equals the master ID.
				GetStr(ref point.id, item, "action_point", "mst_action_point_id");
				GetStr(ref point.mstActionPointId, item, "action_point", "mst_action_point_id");
				GetStr(ref point.name, item, "action_point", "name");
				GetInt(ref point.lastUpdateUnixtime, item, "last_update_unixtime");
				GetInt(ref point.secondsPerPoint, item, "seconds_per_point");
				GetInt(ref point.currentValue, item, "value");
				GetInt(ref point.valueMax, item, "value_max");
				gameData.userActionPointList[point.id] = point;
			}
		}
		SetError((NetworkSCWebError)SCWebErrorCode, SCWebErrorMessage);
		return (NetworkSCWebError)SCWebErrorCode;
	}

	// チャプター一覧を返された順に読み、all にも加える
	Dictionary<string, ChapterList> GetChapters(JsonData list, Dictionary<string, ChapterList> all)
	{
		// Chapters are keyed by their ID as a string. A repeated ID keeps the later chapter in
		// both this dictionary and all.
		Dictionary<string, ChapterList> chapters = new Dictionary<string, ChapterList>();
		foreach (JsonData item in list)
		{
			ChapterList chapter = new ChapterList();
			GetInt(ref chapter.mstChapterId, item, "mst_chapter_id");
			GetInt(ref chapter.chapterType, item, "chapter_type");
			GetStr(ref chapter.name, item, "name");
			GetStr(ref chapter.areaId, item, "area_id");
			GetInt(ref chapter.limitUnixtime, item, "limit_unixtime");
			foreach (JsonData bannerJson in item["event_banner_list"])
			{
				EventBanner banner = new EventBanner();
				GetInt(ref banner.type, bannerJson, "type");
				GetStr(ref banner.imageUrl, bannerJson, "image_url");
				chapter.eventBannerList.Add(banner);
			}
			foreach (JsonData questJson in item["quest"])
			{
				QuestDetail quest = new QuestDetail();
				GetInt(ref quest.mstChapterId, questJson, "mst_chapter_id");
				GetInt(ref quest.questNo, questJson, "quest_no");
				GetStr(ref quest.name, questJson, "name");
				GetInt(ref quest.cost, questJson, "cost");
				GetInt(ref quest.bgId, questJson, "bg_id");
				GetInt(ref quest.onMapNpcId, questJson, "on_map_npc_id");
				// The single gettable fills the quest's existing object, while each list reward
				// gets its own new GetRewardList.
				CopyJsonToReward(questJson["gettable"], quest.gettable);
				foreach (JsonData reward in questJson["reward_list"])
				{
					quest.rewardList.Add(CopyJsonToReward(reward, new GetRewardList()));
				}
				foreach (JsonData reward in questJson["submission_reward_list"])
				{
					quest.submissionRewardList.Add(CopyJsonToReward(reward, new GetRewardList()));
				}
				// Only as many submissions as the fixed quest.submission array holds are read; any
				// extra entries in the response are ignored.
				for (int i = 0; i < questJson["submission"].Count && i < quest.submission.Length; i++)
				{
					GetInt(ref quest.submission[i].submissionType, questJson["submission"][i], "submission_type");
					GetInt(ref quest.submission[i].clearFlag, questJson["submission"][i], "clear_flag");
				}
				chapter.quest.Add(quest);
			}
			chapters[chapter.mstChapterId.ToString()] = chapter;
			all[chapter.mstChapterId.ToString()] = chapter;
		}
		return chapters;
	}
}
