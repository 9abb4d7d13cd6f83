/*
 * Shared friend-list parsing. GetFriendDetailList and GetRequestDetailList clear a detail list and
 * refill it from a JSON array, and both start each entry with GetRequestDetail.
 * CopyDetailToFriendList and CopyDetailToRealFriendList then rebuild the light ID-and-limit lists
 * from the detail lists in GameData. For that reason they must run after the detail lists have
 * been refreshed.
 */
using System.Collections.Generic;
using Circle.Data;
using LitJson;

/// <summary>
/// フレンド系コマンドの基底。応答のフレンド一覧を読み、一覧からユーザーIDと期限だけの一覧を作り直す
/// </summary>
public abstract class NwSCWebCmdFriendBase : NwSCWebCmdBase
{
	/// <summary>
	/// フレンド詳細一覧を読み直す。isAchivement のときは実績の進捗も読む
	/// </summary>
	protected void GetFriendDetailList(List<FriendDetail> list, JsonData json, bool isAchivement)
	{
		list.Clear();
		foreach (JsonData item in json)
		{
			FriendDetail detail = GetRequestDetail(item);
			GetInt(ref detail.favoriteFlg, item, "favorite_flg");
			GetInt(ref detail.direction, item, "direction");
			GetInt(ref detail.lastRentalUnixtime, item, "last_rental_unixtime");
			GetInt(ref detail.limitRentalUnixtime, item, "limit_rental_unixtime");
			GetInt(ref detail.point, item, "point");
			// When isAchivement is false, achivementProgress keeps the default value of a new
			// FriendDetail.
			if (isAchivement)
			{
				GetInt(ref detail.achivementProgress, item, "achivement_progress");
			}
			list.Add(detail);
		}
	}

	/// <summary>
	/// 申請中・申請された一覧を読み直す
	/// </summary>
	protected void GetRequestDetailList(List<FriendDetail> list, JsonData json)
	{
		list.Clear();
		foreach (JsonData item in json)
		{
			list.Add(GetRequestDetail(item));
		}
	}

	private FriendDetail GetRequestDetail(JsonData item)
	{
		// These fields are read for every entry, whether friend or request.
		FriendDetail detail = new FriendDetail();
		GetInt(ref detail.userId, item, "trn_user_id");
		GetInt(ref detail.limitRequestUnixtime, item, "limit_request_unixtime");
		CopyJsonToPeople(item, detail.peopleDetail);
		return detail;
	}

	/// <summary>
	/// フレンドの詳細一覧から、ユーザーIDと期限の一覧を作り直す
	/// </summary>
	protected void CopyDetailToFriendList()
	{
		GameData gameData = GameManager.Instance.GameData;
		CopyDetailToList(gameData.friendDetailList, gameData.friendList);
		CopyDetailToList(gameData.friendRequestDetailList, gameData.friendRequestList);
		CopyDetailToList(gameData.friendRequestedDetailList, gameData.friendRequestedList);
	}

	/// <summary>
	/// リアルフレンドの詳細一覧から、ユーザーIDと期限の一覧を作り直す
	/// </summary>
	protected void CopyDetailToRealFriendList()
	{
		GameData gameData = GameManager.Instance.GameData;
		CopyDetailToList(gameData.realFriendDetailList, gameData.realFriendList);
		CopyDetailToList(gameData.realFriendRequestDetailList, gameData.realFriendRequestList);
		CopyDetailToList(gameData.realFriendRequestedDetailList, gameData.realFriendRequestedList);
	}

	private void CopyDetailToList(List<FriendDetail> details, List<FriendRequestList> list)
	{
		// The list is cleared first, so it always matches the details one to one and in the same
		// order.
		list.Clear();
		foreach (FriendDetail detail in details)
		{
			FriendRequestList item = new FriendRequestList();
			item.userId = detail.userId;
			// The light list's limit is the request limit, not a rental limit.
			item.limitUnixtime = detail.limitRequestUnixtime;
			list.Add(item);
		}
	}
}
