/*
 * These tests drive the friend, real-friend and first-look calls of the client manager against the
 * in-process test server. They check how the shared game data lists move after each response. Each
 * step calls Send with a manager method, then reads GameData and the server's own link lists to
 * see that both sides agree. Tests seed the server directly, by adding FriendLink entries or
 * setting counters before a call. Order within a test matters, because each assertion depends on
 * the lists the previous calls left behind.
 */
using System.Collections.Generic;
using System.Linq;
using Circle.Common.SCWeb;
using Circle.Data;
using GameServer;
using Xunit;

namespace Game.Tests
{
    public class FriendTests : Online
    {
        /// <summary>
        /// Reads the live GameData on every access, so each check sees whatever the latest response
        /// wrote.
        /// </summary>
        static GameData Data { get { return GameManager.Instance.GameData; } }

        /// <summary>
        /// Projects a list to its user ids in list order, so the assertions check order as well as
        /// membership.
        /// </summary>
        static int[] Ids(List<FriendRequestList> list) { return list.Select(f => f.userId).ToArray(); }

        [Fact]
        public void RequestAllowCancelDenyAndDeleteMoveFriendsBetweenTheLists()
        {
            // My request shows in my request list (ボブ's, kept by the server, in my requested list).
            Assert.Equal(NetworkSCWebError.NoError, Send(cb => Manager.FriendRequest(2001, cb)).ErrorCode);
            Assert.Equal(Server.FriendResultOk, Data.friendRequestResult);
            Assert.Equal(new[] { 2001 }, Ids(Data.friendRequestList));
            Assert.Equal(new[] { 2002 }, Ids(Data.friendRequestedList));
            // Only one request is outstanding, so the first detail entry is the one for 2001.
            var alice = Data.friendRequestDetailList[0];
            Assert.Equal("アリス", alice.peopleDetail.name);
            Assert.Equal(12, alice.peopleDetail.userLevel);
            Assert.Equal(alice.limitRequestUnixtime, Data.friendRequestList[0].limitUnixtime);
            // The client's limit equals the server's stored request time plus
            // FriendRequestSeconds, so the deadline comes from the server and is not counted
            // locally.
            Assert.Equal(server.FriendRequests.Single(l => l.To == 2001).Unixtime + server.FriendRequestSeconds, alice.limitRequestUnixtime);
            // Decks: 見習い剣士 and 見習い魔法使い at level 12, reinforced once, from the unit master.
            Assert.Equal(new[] { 1, 2, 0, 0, 0, 0 }, alice.peopleDetail.mstCardIds);
            // The expected total is written as two sums, 100 + 10×11 + 20 = 230 and 80 + 8×11 + 15
            // = 183, giving 413; the factor 11 is the eleven steps from level 1 to level 12.
            Assert.Equal(100 + 10 * 11 + 20 + 80 + 8 * 11 + 15, alice.peopleDetail.totalLife);

            // A repeat request to the same player is refused with a result code in
            // friendRequestResult, not with a transport error.
            Send(cb => Manager.FriendRequest(2001, cb));
            Assert.Equal(Server.FriendResultAlreadyRequested, Data.friendRequestResult);
            Send(cb => Manager.FriendCancel(2001, cb));
            Assert.Empty(Data.friendRequestList);

            // Allowing ボブ's request makes a friend; deleting ends it.
            Send(cb => Manager.FriendAllow(2002, cb));
            Assert.Equal(new[] { 2002 }, Ids(Data.friendList));
            Assert.Empty(Data.friendRequestedList);
            // A friend made by allowing the other side's request is recorded with direction 2.
            Assert.Equal(2, Data.friendDetailList[0].direction);
            Send(cb => Manager.FriendDelete(2002, cb));
            Assert.Empty(Data.friendList);
            // A second delete still succeeds as a call; only the result code shows that nothing
            // was left to delete.
            Send(cb => Manager.FriendDelete(2002, cb));
            Assert.Equal(Server.FriendResultAlreadyDeleted, Data.friendRequestResult);

            // A direct request to a player who asked first is allowed at once; a denied one is gone.
            server.FriendRequests.Add(new FriendLink { From = 2003, To = server.UserId });
            server.FriendRequests.Add(new FriendLink { From = 2004, To = server.UserId });
            Send(cb => Manager.FriendRequest(2003, cb));
            // Requesting 2003, who had already asked, reports in friendRequestAllowResult instead
            // of friendRequestResult and puts 2003 in friendList at once.
            Assert.Equal(Server.FriendResultOk, Data.friendRequestAllowResult);
            Assert.Equal(new[] { 2003 }, Ids(Data.friendList));
            Send(cb => Manager.FriendDeny(2004, cb));
            Assert.Empty(Data.friendRequestedList);
            // The denied request no longer exists, so allowing it afterwards reports Withdrawn.
            Send(cb => Manager.FriendAllow(2004, cb));
            Assert.Equal(Server.FriendResultWithdrawn, Data.friendRequestResult);
        }

        [Fact]
        public void RealFriendsRequestAllowAndUnlockAchievementsUpToTheLimit()
        {
            // Real friends have their own request, requested and friend lists, but they share the
            // result codes of ordinary friends.
            Send(cb => Manager.RealFriendRequest(2001, cb));
            Assert.Equal(new[] { 2001 }, Ids(Data.realFriendRequestList));
            Send(cb => Manager.RealFriendCancel(2001, cb));
            Assert.Empty(Data.realFriendRequestList);
            // No link from 2003 is added here, so allowing 2003 relies on a request already
            // present in the server's starting state.
            Send(cb => Manager.RealFriendAllow(2003, cb));
            Assert.Equal(Server.FriendResultOk, Data.friendRequestResult);
            Assert.Equal(new[] { 2003 }, Ids(Data.realFriendList));
            Assert.Empty(Data.realFriendRequestedList);

            // Sending an unlock waits for the friend; allowing theirs counts it, denying drops it.
            Send(cb => Manager.RealFriendAchiveSend(2003, cb));
            // Sending only records a pending link on the server; nothing is counted until the
            // friend's matching request is allowed.
            Assert.Contains(server.AchivementRequests, l => l.From == server.UserId && l.To == 2003);
            server.AchivementRequests.Add(new FriendLink { From = 2003, To = server.UserId });
            Send(cb => Manager.RealFriendAchiveAllow(2003, cb));
            // Progress counts allowed unlocks against a limit of 5, and the friend's own detail
            // counts them as well.
            Assert.Equal(1, Data.realFriendAchivementProgress);
            Assert.Equal(5, Data.realFriendAchivementLimit);
            Assert.Equal(1, Data.realFriendDetailList[0].achivementProgress);
            server.AchivementRequests.Add(new FriendLink { From = 2003, To = server.UserId });
            Assert.Equal(NetworkSCWebError.NoError, Send(cb => Manager.RealFriendAchiveDeny(2003, cb)).ErrorCode);
            Assert.DoesNotContain(server.AchivementRequests, l => l.From == 2003);

            // With progress already at the limit of 5, allowing another request leaves the total
            // at 5 and the friend's count at 1.
            server.RealFriendAchivementProgress = 5;
            server.AchivementRequests.Add(new FriendLink { From = 2003, To = server.UserId });
            Send(cb => Manager.RealFriendAchiveAllow(2003, cb));
            Assert.Equal(5, Data.realFriendAchivementProgress);
            Assert.Equal(1, Data.realFriendDetailList[0].achivementProgress);

            // Refresh shows what changed on the server; a denied request is gone.
            server.RealFriendRequests.Add(new FriendLink { From = 2004, To = server.UserId });
            // Refresh takes only the callback, so it is passed as a method group.
            Send(Manager.RealFriendRefresh);
            Assert.Equal(new[] { 2004 }, Ids(Data.realFriendRequestedList));
            Send(cb => Manager.RealFriendDeny(2004, cb));
            Assert.Empty(Data.realFriendRequestedList);
            Send(cb => Manager.RealFriendDelete(2003, cb));
            Assert.Empty(Data.realFriendList);
            // Deleting the real friend also removes every pending unlock link on the server.
            Assert.Empty(server.AchivementRequests);
        }

        [Fact]
        public void FirstLookIsTrueOnlyTheFirstTimeAPlayerIsChecked()
        {
            // The first check of 2001 and 2003 marks both as first looks, in the order given; only
            // 2003 carries the beginner flag.
            Send(cb => Manager.FirstlookCheck(new List<int> { 2001, 2003 }, cb));
            Assert.Equal(new[] { 2001, 2003 }, Data.firstlookList.Select(f => f.trnUserId).ToArray());
            Assert.All(Data.firstlookList, f => Assert.True(f.firstlookFlg));
            Assert.Equal(new[] { false, true }, Data.firstlookList.Select(f => f.beginnerFlg).ToArray());

            // Checking 2001 again returns one entry with the flag cleared, so the server keeps the
            // checked ids between calls.
            Send(cb => Manager.FirstlookCheck(new List<int> { 2001 }, cb));
            Assert.False(Data.firstlookList.Single().firstlookFlg);

            // No one to check: the id list still goes out as an (empty) object.
            Assert.Equal(NetworkSCWebError.NoError, Send(cb => Manager.FirstlookCheck(new List<int>(), cb)).ErrorCode);
            // An empty check replaces the previous list with an empty one instead of keeping the
            // old entries.
            Assert.Empty(Data.firstlookList);
        }
    }
}
