/*
 * Tests SCWeb manager calls that write their replies into GameManager's GameData: progress flags
 * and town phase, quest refresh, ticket use and continue, raid attack and help, and the multiplay
 * access point lookup. Each test sets server state, sends through Online.Send, then checks both
 * GameData and what the server recorded.
 */
using System.Linq;
using Circle.Common.SCWeb;
using Circle.Data;
using GameServer;
using Xunit;

namespace Game.Tests
{
    public class QuestTests : Online
    {
        /// <summary>
        /// Short name for the GameData that the replies fill.
        /// </summary>
        static GameData Data { get { return GameManager.Instance.GameData; } }

        [Fact]
        public void ProgressSetFlagsTheServerAndGetReadsThemBackWithTheTownPhase()
        {
            // A fresh player has no progress at all: every flag reads unset, no phase yet.
            Assert.Equal(NetworkSCWebError.NoError, Send(Manager.ProgressGet).ErrorCode);
            Assert.False(Data.progress[Progress.N_TownUnlock]);
            Assert.Equal("", Data.townPhase);

            Send(cb => Manager.ProgressSet(Progress.N_TownUnlock, cb));
            // The reply to setting TownUnlock moves townPhase to "1".
            Assert.Equal("1", Data.townPhase);
            Assert.Equal(NetworkSCWebError.NoError, Send(cb => Manager.ProgressSet(Progress.N_Scenario125, cb)).ErrorCode);
            // The server recorded both flags that were set, under key 1.
            Assert.Equal(new[] { 2, 6 }, server.ProgressFlags[1]);

            // Local flags are cleared so that ProgressGet must rebuild them from the server.
            Data.progress.Clear();
            Data.lastProgress.Clear();
            Send(Manager.ProgressGet);
            Assert.True(Data.progress[Progress.N_TownUnlock] && Data.lastProgress[Progress.N_Scenario125]);
            Assert.False(Data.progress[Progress.N_Gacha]);
            // After Scenario125 the phase read back is "2".
            Assert.Equal("2", Data.townPhase);
        }

        [Fact]
        public void RefreshAndTicketUseLoadTheQuestAndAContinuePaysRealMoney()
        {
            // Booster quest ids set on the server come back in the quest data.
            server.BoosterQuestEnableIds.Add(7);
            Assert.Equal(NetworkSCWebError.NoError, Send(Manager.QuestRefresh).ErrorCode);
            Assert.Equal(1, Data.questData.chapter.mstChapterId);
            Assert.Equal("森の入口", Data.questData.quest.name);
            // Step types arrive in the server's order.
            Assert.Equal(new[] { 4, 2 }, Data.questData.step.Select(s => s.type));
            Assert.Equal(2, Data.questData.step[0].enemyDetail.Count);
            Assert.Equal(new[] { 7 }, Data.questData.userBoosterQuestEnableIds);
            Assert.Equal(30, Data.userActionPointList["1"].currentValue);

            Assert.Equal(NetworkSCWebError.NoError, Send(Manager.QuestTicketUse).ErrorCode);
            // Using the ticket spends the one open ticket and loads the ticket quest, chapter 90,
            // with its time limit.
            Assert.Equal(0, server.OpenTickets);
            Assert.Equal(90, Data.questData.chapter.mstChapterId);
            Assert.Equal(server.TicketQuest.LimitUnixtime, Data.questData.chapter.limitUnixtime);
            Assert.Equal(901, Data.questData.quest.singleMstQuizWeightId);

            // 5 of the 50 free, then 3 free + 2 paid.
            Send(cb => Manager.QuestContinue(1, 90, 1, 0, cb));
            server.RealMoneyFree = 3;
            Assert.Equal(NetworkSCWebError.NoError, Send(cb => Manager.QuestContinue(1, 90, 1, 0, cb)).ErrorCode);
            // realMoneyValue is paid plus free: 98 + 0 = 98.
            Assert.Equal(new[] { 98, 0, 98 }, new[] { Data.realMoneyPaid, Data.realMoneyFree, Data.realMoneyValue });
            // The server keeps the last continue's arguments under key 1.
            Assert.Equal(new[] { 1, 90, 1, 0 }, server.Continues[1]);
        }

        [Fact]
        public void RaidAttackCountsAndHelpRequestsUseTheirChannelsAndPhotonGivesTheHostsAccessPoint()
        {
            // This raid id is beyond int range, so it checks that long ids go through unchanged.
            server.Raids.Add(new RaidState { TrnUserId = server.UserId, TrnUserRaidId = 5000000001L, Life = 900, Name = "炎の竜" });
            Assert.Equal(NetworkSCWebError.NoError, Send(cb => Manager.RaidAttack(server.UserId, 5000000001L, 1, 2001, 0, cb)).ErrorCode);
            // The friend id passed to RaidAttack reaches the server.
            Assert.Equal(2001, server.RaidAttacks.Single().FriendTrnUserId);

            // One player: the public request only; the attack shows in the count.
            Send(Manager.RaidHelp);
            Assert.Equal("/verified/raid/help/send", server.Received.Last());
            Assert.Equal(5000000001L, Data.raidHelpResult.trnUserRaidId);
            Assert.Equal(new[] { 1, 0, 1 }, new[] { Data.raidHelpResult.totalAttackCount, Data.raidHelpResult.helpPublicEnableFlg, Data.raidHelpResult.helpFriendEnableFlg });

            // A second raid is added, then the friend request and the request to all are sent.
            // After each, the flag for the channel just used reads 0.
            server.Raids.Add(new RaidState { TrnUserId = server.UserId, TrnUserRaidId = 2 });
            Send(Manager.RaidHelpFriend);
            Assert.Equal(new[] { 1, 0 }, new[] { Data.raidHelpResult.helpPublicEnableFlg, Data.raidHelpResult.helpFriendEnableFlg });
            Assert.Equal(NetworkSCWebError.NoError, Send(Manager.RaidHelpAll).ErrorCode);
            Assert.Equal(new[] { 0, 0 }, new[] { Data.raidHelpResult.helpPublicEnableFlg, Data.raidHelpResult.helpFriendEnableFlg });

            server.PhotonAccessPoints[2001] = "us";
            Send(cb => Manager.PhotonGet(2001, cb));
            // A user with a registered access point gets that region back. For the player's own id
            // the reply is "jp".
            Assert.Equal("us", GameData.photonAccessPoint);
            Send(cb => Manager.PhotonGet(server.UserId, cb));
            Assert.Equal("jp", GameData.photonAccessPoint);
        }
    }
}
