namespace Circle.Data
{
	//報酬の種類(GetRewardList.type)/
	// 5 is the unit that the gacha and the exchange shop hand out, 9 the unit that a grow
	// result carries; 13 is the card limit result that NwSCWebCmdUnitBreak reads itself.
	public enum CollectionRewardTypeType
	{
		RealMoney = 1,                  //課金通貨/
		GameMoney = 2,                  //ゲーム内通貨/
		GachaList = 3,                  //ガチャチケット/
		ActionPoint = 4,                //行動体力/
		SelectUnitCollection = 5,       //ユニット(ガチャ、交換)/
		LevelMax = 6,                   //レベル上限/
		SupplyList = 7,                 //支給品/
		Ranking = 8,                    //ランキング/
		UnitDetail = 9,                 //ユニット(強化結果)/
		AvatarStyle = 11,               //アバタースタイル/
		AvatarAccessory = 12,           //アバターアクセサリー/
		UserAvatarInventory = 14,       //アバター所持枠/
		UserFacility = 15,              //施設/
		Booster = 16,                   //ブースター/
	}
}
