/*
 * Each API method builds one command object and hands it to Send, which starts a coroutine.
 * SendProcess waits while another request is in flight, then takes the request object from
 * NetworkSCWebSetting. It adds the command, sends it, and polls each frame until IsDone, then
 * clears the busy flag and calls back with that request. Requests thus go out one at a time; when
 * several wait, whichever coroutine resumes first after the flag clears goes next. Awake must run
 * before any API call, since it creates the config and initialises the settings with it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Circle.Data;

namespace Circle.Common.SCWeb
{
	/// <summary>
	/// サーバーへの唯一の入口。API ごとのメソッドがコマンドを作って送り、終わったら要求を渡して呼び返す
	/// </summary>
	public class NetworkSCWebManager : SingletonMonoBehaviour<NetworkSCWebManager>
	{
		/// <summary>
		/// The callback gets the request object itself, so results and errors are read from it.
		/// </summary>
		public delegate void CompletedSCWebDelegate(NwSCWebRequestBase request);

		/// <summary>
		/// Replaced in Awake, so any value set in the inspector is overwritten.
		/// </summary>
		public NetworkConfig networkConfig;

		// 最後に送ったクイズ取得コマンド。結果は呼び出し側がここから読む
		public NwSCWebCmdQuizGet nwSCWebCmdQuizGet;

		// 一度に送る要求はひとつだけ
		bool isSending;

		void Awake()
		{
			// The config is created first because the settings are initialised with this instance.
			networkConfig = new NetworkConfig();
			NetworkSCWebSetting.Instance.Initialize(networkConfig);
		}

		#region API
		public void CreateNative(string nativeToken, string uuid, CompletedSCWebDelegate callback)
		{
			// Unlike the other commands, this one is given a full address built here. TrimEnd
			// strips any trailing slashes from the bridge root so exactly one slash comes before
			// native/create, whether the root ends in none, one or two.
			Send(new NwCmdCreateNative(GameData.UrlBridgeRoot.TrimEnd('/') + "/native/create", nativeToken, uuid), callback);
		}

		public void Finish(CompletedSCWebDelegate callback)
		{
			Send(new NwSCWebCmdFinish(), callback);
		}

		public void TokenSet(string token, CompletedSCWebDelegate callback)
		{
			Send(new NwSCWebCmdTokenSet(token), callback);
		}

		public void ChangeName(string name, CompletedSCWebDelegate callback)
		{
			Send(new NwSCWebCmdNameSet(name), callback);
		}

		public void UnitGrow(int mstUnitId, int growLevel, int asPossibleFlg, CompletedSCWebDelegate callback)
		{
			// asPossibleFlg travels as an int, not a bool.
			Send(new NwSCWebCmdUnitGrow(mstUnitId, growLevel, asPossibleFlg), callback);
		}

		public void UnitRefresh(CompletedSCWebDelegate callback)
		{
			Send(new NwSCWebCmdUnitRefresh(), callback);
		}

		public void UnitBreak(int mstUnitId, CompletedSCWebDelegate callback)
		{
			Send(new NwSCWebCmdUnitBreak(mstUnitId), callback);
		}

		public void AvatarAcceFavorite(int orderNo, int favoriteFlg, CompletedSCWebDelegate callback)
		{
			Send(new NwSCWebCmdAvatarAcceFavorite(orderNo, favoriteFlg), callback);
		}

		public void AvatarAcceSell(int[] orderIds, CompletedSCWebDelegate callback)
		{
			// All ids go in one command, so they are sold in a single request.
			Send(new NwSCWebCmdAvatarAcceSell(orderIds), callback);
		}

		public void FacilityGenerate(int mstFacilityId, CompletedSCWebDelegate callback)
		{
			Send(new NwSCWebCmdFacilityGenerate(mstFacilityId), callback);
		}

		public void FacilityLevelUp(int mstFacilityId, CompletedSCWebDelegate callback)
		{
			Send(new NwSCWebCmdFacilityLevelUp(mstFacilityId), callback);
		}

		public void FriendAllow(int fromTrnUserId, CompletedSCWebDelegate callback)
		{
			Send(new NwSCWebCmdFriendAllow(fromTrnUserId), callback);
		}

		public void FriendDeny(int fromTrnUserId, CompletedSCWebDelegate callback)
		{
			Send(new NwSCWebCmdFriendDeny(fromTrnUserId), callback);
		}

		public void FriendCancel(int toTrnUserId, CompletedSCWebDelegate callback)
		{
			Send(new NwSCWebCmdFriendCancel(toTrnUserId), callback);
		}

		public void FriendDelete(int friendTrnUserId, CompletedSCWebDelegate callback)
		{
			Send(new NwSCWebCmdFriendDelete(friendTrnUserId), callback);
		}

		// フレンド申請はダイレクト申請で送る
		public void FriendRequest(int toTrnUserId, CompletedSCWebDelegate callback)
		{
			Send(new NwSCWebCmdFriendDirect(toTrnUserId), callback);
		}

		public void RealFriendRequest(int toTrnUserId, CompletedSCWebDelegate callback)
		{
			Send(new NwSCWebCmdRealFriendRequest(toTrnUserId), callback);
		}

		public void RealFriendAllow(int fromTrnUserId, CompletedSCWebDelegate callback)
		{
			Send(new NwSCWebCmdRealFriendAllow(fromTrnUserId), callback);
		}

		public void RealFriendCancel(int toTrnUserId, CompletedSCWebDelegate callback)
		{
			Send(new NwSCWebCmdRealFriendCancel(toTrnUserId), callback);
		}

		public void RealFriendDeny(int fromTrnUserId, CompletedSCWebDelegate callback)
		{
			Send(new NwSCWebCmdRealFriendDeny(fromTrnUserId), callback);
		}

		public void RealFriendDelete(int friendTrnUserId, CompletedSCWebDelegate callback)
		{
			Send(new NwSCWebCmdRealFriendDelete(friendTrnUserId), callback);
		}

		public void RealFriendRefresh(CompletedSCWebDelegate callback)
		{
			Send(new NwSCWebCmdRealFriendRefresh(), callback);
		}

		public void RealFriendAchiveSend(int userId, CompletedSCWebDelegate callback)
		{
			Send(new NwSCWebCmdRealFriendAchiveSend(userId), callback);
		}

		public void RealFriendAchiveAllow(int userId, CompletedSCWebDelegate callback)
		{
			Send(new NwSCWebCmdRealFriendAchiveAllow(userId), callback);
		}

		public void RealFriendAchiveDeny(int userId, CompletedSCWebDelegate callback)
		{
			Send(new NwSCWebCmdRealFriendAchiveDeny(userId), callback);
		}

		public void FirstlookCheck(List<int> userList, CompletedSCWebDelegate callback)
		{
			Send(new NwSCWebCmdFirstlookCheck(userList), callback);
		}

		public void ProgressGet(CompletedSCWebDelegate callback)
		{
			Send(new NwSCWebCmdProgressGet(), callback);
		}

		// 進捗フラグはセット1に1つずつ立てる
		public void ProgressSet(Progress progress, CompletedSCWebDelegate callback)
		{
			// The single flag is wrapped in a new one-element list.
			Send(new NwSCWebCmdProgressSet(1, new List<Progress> { progress }), callback);
		}

		public void QuestContinue(int itemType, int chapterId, int questNo, int playType, CompletedSCWebDelegate callback)
		{
			Send(new NwSCWebCmdQuestContinue(itemType, chapterId, questNo, playType), callback);
		}

		public void QuestRefresh(CompletedSCWebDelegate callback)
		{
			Send(new NwSCWebCmdQuestRefresh(), callback);
		}

		public void QuestTicketUse(CompletedSCWebDelegate callback)
		{
			Send(new NwSCWebCmdQuestTicketUse(), callback);
		}

		public void RaidAttack(int userId, long userRaidId, int fullPowerFlg, int friendUserId, int useSupplyFlg, CompletedSCWebDelegate callback)
		{
			// userRaidId is a long, while the flags and user ids are ints.
			Send(new NwSCWebCmdRaidAttack(userId, userRaidId, fullPowerFlg, friendUserId, useSupplyFlg), callback);
		}

		public void RaidHelp(CompletedSCWebDelegate callback)
		{
			Send(new NwSCWebCmdRaidHelp(), callback);
		}

		public void RaidHelpAll(CompletedSCWebDelegate callback)
		{
			Send(new NwSCWebCmdRaidHelpAll(), callback);
		}

		public void RaidHelpFriend(CompletedSCWebDelegate callback)
		{
			Send(new NwSCWebCmdRaidHelpFriend(), callback);
		}

		public void PhotonGet(int trnHostUserId, CompletedSCWebDelegate callback)
		{
			// DeepLinkPopupManager calls this with the inviting host's user id.
			Send(new NwSCWebCmdPhotonGet(trnHostUserId), callback);
		}

		public void RankingRewardGet(int rankingId, CompletedSCWebDelegate callback)
		{
			Send(new NwSCWebCmdRankingRewardGet(rankingId), callback);
		}

		public void ShopBuy(int mstCommodityId, CompletedSCWebDelegate callback)
		{
			Send(new NwSCWebCmdShopBuy(mstCommodityId), callback);
		}

		// rankwork はコマンドに送る場所がない
		public void QuizGet(int quizWeightId, int isMultiFlag, bool rankwork, CompletedSCWebDelegate callback)
		{
			// Stored before sending so the caller can read the quiz from this field when its
			// callback fires. If two quiz requests are queued, the field already holds the later
			// command while the earlier one still waits.
			nwSCWebCmdQuizGet = new NwSCWebCmdQuizGet(quizWeightId, isMultiFlag);
			Send(nwSCWebCmdQuizGet, callback);
		}
		#endregion

		void Send(NwSCWebCmdBase cmd, CompletedSCWebDelegate callback)
		{
			StartCoroutine(SendProcess(cmd, callback));
		}

		IEnumerator SendProcess(NwSCWebCmdBase cmd, CompletedSCWebDelegate callback)
		{
			// The check and the set below have no yield between them, and coroutines run on one
			// thread, so only one waiting coroutine can take the flag in a frame.
			while (isSending)
				yield return null;
			isSending = true;
			// Takes whatever request object the settings singleton exposes; AddCmd must come
			// before Request so the command goes out with it.
			NwSCWebRequestBase request = NetworkSCWebSetting.Instance.Request;
			request.AddCmd(cmd);
			request.Request();
			// Polled once per frame; the wait ends only when the request reports IsDone, whatever
			// the outcome.
			while (!request.IsDone)
				yield return null;
			// Cleared before the callback, so a callback that sends again starts its coroutine
			// straight away instead of waiting on itself.
			isSending = false;
			// A null callback is allowed; the request is then sent and its result left unread
			// here.
			if (callback != null)
				callback(request);
		}

		// この端末がサーバーに登録済みか。登録を終えたら true、アカウントを消したら false
		static bool isRegistered;
		public static bool IsRegistered { get { return isRegistered; } }

		/// <summary>
		/// Static, so it is shared across instances and reads the same before Awake; the method
		/// name stands as written.
		/// </summary>
		public static void SetRegistaered(bool isRegistered)
		{
			NetworkSCWebManager.isRegistered = isRegistered;
		}

		public void GachaDraw(int mstLotId, int count, CompletedSCWebDelegate callback)
		{
			Send(new NwSCWebCmdGachaDraw(mstLotId, count), callback);
		}

		public void TutorialStarter(int starterNo, CompletedSCWebDelegate callback)
		{
			Send(new NwSCWebCmdTutorialStarter(starterNo), callback);
		}

		public void AvatarGet(CompletedSCWebDelegate callback)
		{
			Send(new NwSCWebCmdAvatarGet(), callback);
		}

		public void ChangeAvatar(int gender, int headBase, int eyeBase, int bodyColor, int pupilColor, int hairBase, int hairColor, int changeType, CompletedSCWebDelegate callback)
		{
			// Carries changeType; ChangeGender below sends the same look fields without it.
			Send(new NwSCWebCmdAvatarChange(gender, headBase, eyeBase, bodyColor, pupilColor, hairBase, hairColor, changeType), callback);
		}

		public void ChangeGender(int gender, int headBase, int eyeBase, int bodyColor, int pupilColor, int hairBase, int hairColor, CompletedSCWebDelegate callback)
		{
			Send(new NwSCWebCmdGenderChange(gender, headBase, eyeBase, bodyColor, pupilColor, hairBase, hairColor), callback);
		}

		public void ShopRefresh(CompletedSCWebDelegate callback)
		{
			Send(new NwSCWebCmdShopRefresh(), callback);
		}

		public void SupplyRefresh(CompletedSCWebDelegate callback)
		{
			Send(new NwSCWebCmdSupplyRefresh(), callback);
		}

		public void CollectionGet(CompletedSCWebDelegate callback)
		{
			Send(new NwSCWebCmdCollectionGet(), callback);
		}

		public void DeckSet(int deckNo, int mstCardId1, int mstCardId2, int mstCardId3, int mstCardId4, int mstCardId5, int mstCardId6, CompletedSCWebDelegate callback)
		{
			// The six card ids are packed into an array in argument order.
			Send(new NwSCWebCmdDeckSet(deckNo, new int[] { mstCardId1, mstCardId2, mstCardId3, mstCardId4, mstCardId5, mstCardId6 }), callback);
		}

		public void UnitReinforce(int mstUnitId, CompletedSCWebDelegate callback)
		{
			Send(new NwSCWebCmdUnitReinforce(mstUnitId), callback);
		}

		public void MoneyRefresh(CompletedSCWebDelegate callback)
		{
			Send(new NwSCWebCmdMoneyRefresh(), callback);
		}

		public void EventRefresh(CompletedSCWebDelegate callback)
		{
			Send(new NwSCWebCmdEventRefresh(), callback);
		}

		public void DepositGet(CompletedSCWebDelegate callback)
		{
			Send(new NwSCWebCmdDepositGet(), callback);
		}
	}
}
