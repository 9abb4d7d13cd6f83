/*
 * Rebuilds the client's quest state from a server JSON response. GetQuestData replaces
 * GameData.questData with a fresh QuestData, fills it mainly from the "user_quest" object, and
 * then copies its action point into the shared GameData.userActionPointList. Booster-enabled quest
 * ids come from the top level of the response, while chapter, quest, step, level, action point and
 * submission data come from "user_quest". Each step is parsed by its numeric type, and a battle
 * step holds either a raid filled through CopyJsonToRaid or a list of enemies. Only the booster
 * list, the enemy type and the submissions are checked with IsContain; every other key is indexed
 * directly.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using Circle.Data;
using Circle.Common;
using Circle.Common.SCWeb;

/// <summary>
/// クエスト選択画面情報取得関連のWeb通信処理をまとめた基底クラス
/// </summary>
public abstract class NwSCWebCmdQuestStartBase : NwSCWebCmdRaidBase
{

    /// <summary>
    /// jsonDataから使う情報を取り出す部分を共通化.
    /// </summary>
    /// <param name="jsonData">JSONデータ</param>
    public void GetQuestData(JsonData jsonData)
    {
        GameData gameData = GameManager.Instance.GameData;

        // A new QuestData replaces any earlier one, so nothing from a previous response survives,
        // and questData below refers to this same new object.
        gameData.questData = new QuestData();
        QuestData questData = gameData.questData;

        JsonData wJsonData = jsonData;

        // ブースター可能クエストIDリストの取得
        gameData.questData.userBoosterQuestEnableIds.Clear();
        // The booster list is optional: without the key it stays empty after the Clear above, and
        // each element is read as an int through GetInt.
        if (IsContain(wJsonData, "user_booster_quest_enable_ids"))
        {
            foreach (JsonData wValue in wJsonData["user_booster_quest_enable_ids"])
            {
                int wKey = 0;
                GetInt(ref wKey, wValue);
                gameData.questData.userBoosterQuestEnableIds.Add(wKey);
            }
        }

        // クエスト基本情報
        JsonData wUserQuest = wJsonData["user_quest"];
        // These top-level quest fields come from "user_quest", which is indexed without a presence
        // check.
        GetInt(ref questData.mstChapterId, wUserQuest, "mst_chapter_id");
        GetInt(ref questData.questNo, wUserQuest, "quest_no");
        GetInt(ref questData.teamId, wUserQuest, "team_id");
        GetInt(ref questData.helperUserId, wUserQuest, "helper_user_id");

        // チャプター情報
        JsonData wChapter = wUserQuest["chapter"];
        GetInt(ref questData.chapter.chapterType, wChapter, "chapter_type");
        GetInt(ref questData.chapter.mstChapterId, wChapter, "mst_chapter_id");
        GetStr(ref questData.chapter.name, wChapter, "name");
        GetStr(ref questData.chapter.comment, wChapter, "comment");
        GetStr(ref questData.chapter.bannerId, wChapter, "banner_id");
        GetInt(ref questData.chapter.mapNo, wChapter, "map_no");
        GetStr(ref questData.chapter.mapId, wChapter, "map_id");
        GetStr(ref questData.chapter.mapName, wChapter, "map_name");
        GetInt(ref questData.chapter.areaNo, wChapter, "map_no");
        GetStr(ref questData.chapter.areaId, wChapter, "area_id");
        GetStr(ref questData.chapter.areaName, wChapter, "area_name");
        GetInt(ref questData.chapter.areaNo, wChapter, "area_no");
        GetStr(ref questData.chapter.areaId, wChapter, "area_id");
        GetStr(ref questData.chapter.areaName, wChapter, "area_name");

        GetInt(ref questData.chapter.level, wChapter, "level");
        GetInt(ref questData.chapter.limitUnixtime, wChapter, "limit_unixtime");
        GetInt(ref questData.chapter.reward, wChapter, "reward");

        // クエスト詳細情報
        JsonData wQuest = wUserQuest["quest"];
        GetInt(ref questData.quest.mstChapterId, wQuest, "mst_chapter_id");
        GetInt(ref questData.quest.questNo, wQuest, "quest_no");
        GetStr(ref questData.quest.name, wQuest, "name");
        GetInt(ref questData.quest.stepMax, wQuest, "step_max");
        GetInt(ref questData.quest.cost, wQuest, "cost");
        GetInt(ref questData.quest.bgId, wQuest, "bg_id");
        GetInt(ref questData.quest.bgmId, wQuest, "bgm_id");
        GetInt(ref questData.quest.ratingId, wQuest, "rating_id");
        GetInt(ref questData.quest.singleMstQuizWeightId, wQuest, "single_mst_quiz_weight_id");
        GetInt(ref questData.quest.multiMstQuizWeightId, wQuest, "multi_mst_quiz_weight_id");

        // ステップ情報リスト
        gameData.questData.step.Clear();

        // 各ステップ情報
        foreach (KeyValuePair<string, JsonData> wValue in wUserQuest["step_results"])
        {
            //ステップ詳細情報
            StepDetail wStepDetail = new StepDetail();

            // Each step_results entry is read as an object whose key is ignored, and the steps are
            // appended in the order the object enumerates them.
            JsonData wStepResults = wValue.Value;
            GetInt(ref wStepDetail.progress, wStepResults, "progress");
            GetInt(ref wStepDetail.type, wStepResults, "type");

            // These are reset before the switch, so a type not listed below, such as 3 or 6, still
            // gives reward 0 and an empty rewardRare, and the step is added anyway.
            wStepDetail.reward = 0;
            wStepDetail.rewardRare.Clear();
            switch (wStepDetail.type)
            {
                //なし
                case 0:
                    {
                        break;
                    }
                //ガチャ
                case 2:
                case 8:
                case 9:
                case 10:

                    // Gacha types 2, 8, 9 and 10 carry only a reward count and a reward_rare
                    // object whose values are cast straight to int while its keys are ignored.
                    GetInt(ref wStepDetail.reward, wStepResults, "reward");

                    wStepDetail.rewardRare.Clear();
                    foreach (KeyValuePair<string, JsonData> wReward in wStepResults["reward_rare"])
                    {
                        wStepDetail.rewardRare.Add((int)wReward.Value);
                    }
                    break;
                //バトル
                case 4:
                case 5:
                case 11:
                case 12:
                    // Both containers are created for every battle step, so a raid step leaves
                    // enemyDetail empty and an enemy-list step leaves raidDetail with default
                    // fields.
                    wStepDetail.raidDetail = new RaidDetail();
                    wStepDetail.enemyDetail = new List<EnemyDetail>();

                    // レイド情報の取得
                    if (IsContain(wStepResults, "enemies", "type") == true)
                    {
                        int wType = 0;
                        GetInt(ref wType, wStepResults, "enemies", "type");
                        // When enemies has a type key, only type 4 copies enemies.params.user_raid
                        // into the raid, and any other type leaves both the raid and the enemy
                        // list empty.
                        if (wType == 4)
                        {
                            JsonData wUserRaid = wStepResults["enemies"]["params"]["user_raid"];
                            CopyJsonToRaid(wUserRaid, wStepDetail.raidDetail);
                        }
                    }
                    // レイド情報がない場合
                    else
                    {
                        // Without a type key, enemies is treated as an object of enemy entries,
                        // and each entry becomes one EnemyDetail in enumeration order.
                        foreach (KeyValuePair<string, JsonData> wEnemy in wStepResults["enemies"] )
                        {
                            EnemyDetail wEnemyDetail = new EnemyDetail();

                            GetInt(ref wEnemyDetail.mstEnemyId, wEnemy.Value, "mst_enemy_id");
                            GetStr(ref wEnemyDetail.name, wEnemy.Value, "name");
                            GetInt(ref wEnemyDetail.level, wEnemy.Value, "level");
                            GetInt(ref wEnemyDetail.element, wEnemy.Value, "element");
                            GetInt(ref wEnemyDetail.race, wEnemy.Value, "race");       //誤植ぎみ
                            GetInt(ref wEnemyDetail.race, wEnemy.Value, "species");    //誤植ぎみ
                            GetInt(ref wEnemyDetail.rarity, wEnemy.Value, "rare");
                            GetInt(ref wEnemyDetail.life, wEnemy.Value, "life");
                            GetInt(ref wEnemyDetail.lifeP2, wEnemy.Value, "life_p2");
                            GetInt(ref wEnemyDetail.lifeP3, wEnemy.Value, "life_p3");
                            GetInt(ref wEnemyDetail.lifeP4, wEnemy.Value, "life_p4");
                            GetInt(ref wEnemyDetail.power, wEnemy.Value, "power");
                            GetInt(ref wEnemyDetail.enemyActionId, wEnemy.Value, "mst_enemy_action_id");

                            wStepDetail.enemyDetail.Add(wEnemyDetail);
                        }
                    }

                    // Battle steps read reward and reward_rare the same way as gacha steps, after
                    // the enemy data.
                    GetInt(ref wStepDetail.reward, wStepResults, "reward");

                    wStepDetail.rewardRare.Clear();
                    foreach (KeyValuePair<string, JsonData> wReward in wStepResults["reward_rare"])
                    {
                        wStepDetail.rewardRare.Add((int)wReward.Value);
                    }
                    break;
                //お助け
                case 7:
                    // Helper steps (type 7) read the NPC id, name and left and right values from
                    // the nested npc object, then the same reward fields.
                    GetInt(ref wStepDetail.npcId, wStepResults, "npc", "mst_npc_id");
                    GetStr(ref wStepDetail.npcName, wStepResults, "npc", "name");
                    GetInt(ref wStepDetail.npcLeft, wStepResults, "npc", "npc_left");
                    GetInt(ref wStepDetail.npcRight, wStepResults, "npc", "npc_right");
                    GetInt(ref wStepDetail.reward, wStepResults, "reward");
                    wStepDetail.rewardRare.Clear();
                    foreach (KeyValuePair<string, JsonData> wReward in wStepResults["reward_rare"])
                    {
                        wStepDetail.rewardRare.Add((int)wReward.Value);
                    }
                    break;
            }

            gameData.questData.step.Add(wStepDetail);
        }

        // ユーザーレベル情報
        JsonData wUserLevel = wUserQuest["user_level"];
        GetInt(ref questData.userNextExp, wUserLevel, "next_exp");
        GetInt(ref questData.userCurrentExp, wUserLevel, "current_exp");
        GetInt(ref questData.userLevel, wUserLevel, "level");
        GetInt(ref questData.userPercent, wUserLevel, "percent");

        // AP情報
        JsonData wUserActionPoint = wUserQuest["user_action_point"];
        // id is taken from the same mst_action_point_id key as mstActionPointId, so it doubles as
        // the lookup key for the shared list below.
        GetStr(ref questData.userActionPoint.id, wUserActionPoint, "action_point", "mst_action_point_id");
        GetStr(ref questData.userActionPoint.mstActionPointId, wUserActionPoint, "action_point", "mst_action_point_id");
        GetStr(ref questData.userActionPoint.name, wUserActionPoint, "action_point", "name");
        GetStr(ref questData.userActionPoint.unit, wUserActionPoint, "action_point", "unit");
        GetInt(ref questData.userActionPoint.lastUpdateUnixtime, wUserActionPoint, "last_update_unixtime");
        GetInt(ref questData.userActionPoint.secondsPerPoint, wUserActionPoint, "seconds_per_point");
        GetInt(ref questData.userActionPoint.currentValue, wUserActionPoint, "value");
        GetInt(ref questData.userActionPoint.valueMax, wUserActionPoint, "value_max");

        // The action point is put into the shared list only when an id was read, and an existing
        // entry with the same id is replaced.
        if (!string.IsNullOrEmpty(questData.userActionPoint.id))
        {
            gameData.userActionPointList[questData.userActionPoint.id] = questData.userActionPoint;
        }

        // SetNotification runs only after the action point list has been updated.
        CircleNotification.SetNotification();

        // サブミッション情報
        for (int wNumber = 0; wNumber < 3; wNumber++)
        {
            // All three submission slots are reset first, so a response without submission, or one
            // naming fewer slots, leaves the rest at default values.
            questData.quest.submission[wNumber] = new SubmissionDetail();
        }
        if (IsContain(wUserQuest, "submission"))
        {
            foreach (KeyValuePair<string, JsonData> wValue in wUserQuest["submission"])
            {
                // Keys are 1-based slot numbers, so key "2" gives index 1, and Convert.ToInt32
                // throws FormatException on a non-numeric key.
                int wNumber = System.Convert.ToInt32(wValue.Key) - 1;
                GetInt(ref questData.quest.submission[wNumber].submissionType, wValue.Value, "submission_type");
                GetInt(ref questData.quest.submission[wNumber].clearFlag, wValue.Value, "clear_flag");
            }
        }
    }
}
