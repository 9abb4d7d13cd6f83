/*
 * Fetches the player's avatar. AddPost sends an empty parameter object. Only on error code 0 does
 * Parse copy the name, rename limit, appearance, owned items and sets into
 * GameManager.Instance.GameData. On any other code the stored data stays as it was and only the
 * error is recorded.
 */
using LitJson;
using Circle.Common.SCWeb;
using Circle.Data;

/// <summary>
/// 自分のアバターと名前、所持パーツと 5 つのセットを取得し、GameData の avatarData、myAvatarData、
/// playerName、limitChangeNameUnixtime に入れる
/// </summary>
public class NwSCWebCmdAvatarGet : NwSCWebCmdBase
{
	public NwSCWebCmdAvatarGet() : base()
	{
		urlData = new UrlData("/verified/avatar/get", false, true, true, false);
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
		JsonData root = GetJsonData(bytes, authClass.SharedSecurityKey);
		// 成功した時だけローカルのデータを書き換える
		if (SCWebErrorCode == 0)
		{
			GameData gameData = GameManager.Instance.GameData;
			JsonData user = root["data"]["user_avatar"];
			gameData.playerName = (string)user["name"];
			gameData.limitChangeNameUnixtime = (int)user["limit_change_name_unixtime"];
			// The avatar's userName mirrors playerName so both places hold the same name.
			gameData.myAvatarData.userName = gameData.playerName;

			AvatarData avatar = gameData.avatarData;
			AvatarParts parts = gameData.myAvatarData.parts;
			// Each chained assignment writes one value into both avatarData and
			// myAvatarData.parts, which keeps the two copies equal.
			avatar.gender = parts.gender = (int)user["gender"];
			avatar.faceType = parts.faceType = (int)user["face_type"];
			avatar.faceParts = parts.faceParts = (int)user["face_parts"];
			avatar.skinColor = parts.skinColor = (int)user["skin_color"];
			avatar.eyeColor = parts.eyeColor = (int)user["eye_color"];
			avatar.hairType = parts.hairType = (int)user["hair_type"];
			avatar.hairColor = parts.hairColor = (int)user["hair_color"];

			// 所持パーツ (報酬と同じ形) と 5 つのセット (部位ごとの所持パーツの order_no)
			avatar.styleItem.Clear();
			// Both item lists are cleared first, so a repeated fetch replaces the items instead of
			// appending duplicates.
			avatar.accessoryItem.Clear();
			foreach (JsonData item in root["data"]["user_avatar_item_list"])
			{
				// Items whose type is AvatarStyle go to styleItem; every other type goes to
				// accessoryItem.
				GetRewardList reward = CopyJsonToReward(item, new GetRewardList());
				(reward.type == (int)CollectionRewardTypeType.AvatarStyle ? avatar.styleItem : avatar.accessoryItem).Add(reward.avatarItem);
			}
			JsonData decks = root["data"]["user_avatar_deck_list"];
			// Sets are numbered from 1 by their position. With 5 entries and an array length of 5,
			// setId runs from 1 to 5. Entries beyond the array length are ignored.
			for (int i = 0; i < decks.Count && i < avatar.avatarDeckStyle.Length; i++)
			{
				JsonData deck = decks[i];
				avatar.avatarDeckStyle[i] = new AvatarDeckStyle { setId = i + 1, head = (int)deck["STYLE_HEAD"], inner = (int)deck["STYLE_INNER"],
					outer = (int)deck["STYLE_OUTER"], bottoms = (int)deck["STYLE_BOTTOMS"], shoes = (int)deck["STYLE_SHOOSE"] };
				avatar.avatarDeckAccessory[i] = new AvatarDeckAccessory { setId = i + 1, head = (int)deck["ACCESSORIES_HEAD"], face = (int)deck["ACCESSORIES_FACE"],
					body = (int)deck["ACCESSORIES_BODY"], hand = (int)deck["ACCESSORIES_HAND"], back = (int)deck["ACCESSORIES_BACK"] };
			}
		}
		SetError((NetworkSCWebError)SCWebErrorCode, SCWebErrorMessage);
		return (NetworkSCWebError)SCWebErrorCode;
	}

	public class InParam : NwSCWebData
	{
		public ApiParam api_param;
	}

	public class ApiParam
	{
	}
}
