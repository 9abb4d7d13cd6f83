/*
 * Carries one reward as the server sends it: a type code, an amount, and fields for every kind of
 * reward, of which only the ones matching type are meaningful. GameData.RestoreMoney copies the
 * three real-money balance fields into the player's money. RewardIcon.GetName picks the display
 * name by checking gameMoney, then supply, and falls back to realMoneyName.
 */
using System.Collections.Generic;

namespace Circle.Data
{
	//報酬情報クラス/
	// The object fields stay null until CopyJsonToReward creates the one that matches type.
	public class GetRewardList
	{
		public int type;                                                //報酬の種類(CollectionRewardTypeType)/
		public int dealIndex;                                           //取引番号/
		/// <summary>
		/// RewardIcon shows this count after "×" when isShowCount is true.
		/// </summary>
		public int rewardValue;                                         //報酬の数量/
		public int reportTransfer;                                      //通報フラグ/

		public int realMoneyValue;                                      //課金通貨の所持数/
		public int realMoneyPaid;                                       //有償分/
		public int realMoneyFree;                                       //無償分/
		public string realMoneyName = string.Empty;                     //課金通貨の名前/
		public string realMoneyUnit = string.Empty;                     //課金通貨の単位/

		public UserGameMoneyList gameMoney;                             //ゲーム内通貨/
		public GachaList gachaList;                                     //ガチャチケット/
		public UserActionPointList actionPointList;                     //行動体力/

		public UnitDetail unitDetail;                                   //ユニット情報/
		public int unitCount;                                           //ユニット数/
		public bool unitSellFlg;                                        //売却されたかどうか/
		/// <summary>
		/// Both nested lists have this same type, so one unit reward can carry its sell rewards and
		/// attached avatar rewards. Both lists are null until something assigns them.
		/// </summary>
		public List<GetRewardList> unitSellRewardList;                  //売却時の報酬/
		public List<GetRewardList> avatarItemList;                      //ユニットに付いてきたアバター報酬/

		public SupplyList supply;                                       //支給品/
		public EnableRankingList ranking;                               //ランキング/
		public AvatarItem avatarItem;                                   //アバタースタイル/アクセサリー/

		public int userAvatarInventoryExtendCount;                      //アバター所持枠の拡張回数/
		public int userAvatarInventoryExtendCountLimit;                 //アバター所持枠の拡張上限/
		public int userAvatarInventory;                                 //アバター所持枠/

		public int facilityUserId;                                      //施設のユーザーID/
		public int mstFacilityId;                                       //施設マスタID/
		public int facilityLevel;                                       //施設レベル/
		public int facilityLastUpdateUnixTime;                          //施設の最終更新時間/

		public BoosterList boosterList;                                 //ブースター/
	}
}
