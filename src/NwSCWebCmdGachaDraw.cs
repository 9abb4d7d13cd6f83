/*
 * Draws from a gacha lot a given number of times. The constructor stores the lot ID and the count,
 * and AddPost sends them. On error code 0, Parse builds a new GachaResult from the gacha_result
 * object and stores it in GameData.gachaResult. On any other code the previous result stays.
 */
using Circle.Common.SCWeb;
using System.Collections.Generic;
using Circle.Data;

// ガチャを引く
public class NwSCWebCmdGachaDraw : NwSCWebCmdBase
{
	public class InParam : NwSCWebData
	{
		public ApiParam api_param;
	}

	public class ApiParam
	{
		public int mst_lot_id;
		public int count;
	}

	int mstLotId;
	int count;
	protected InParam inParam;

	/// <summary>
	/// The lot ID and count are sent exactly as given; no range check is made here.
	/// </summary>
	public NwSCWebCmdGachaDraw (int mstLotId, int count)
	{
		urlData = new UrlData ("/verified/gacha/draw", false, true, true, false);
		this.mstLotId = mstLotId;
		this.count = count;
	}

	protected override void AddHkeys ()
	{
		hkeys.Clear ();
	}

	protected override void AddPost ()
	{
		inParam = new InParam ();
		inParam.api_param = new ApiParam ();
		inParam.api_param.mst_lot_id = mstLotId;
		inParam.api_param.count = count;
		json = SetSCWebData (inParam);
	}

	public override NetworkSCWebError Parse (byte[] bytes)
	{
		LitJson.JsonData json = GetJsonData (bytes, authClass.SharedSecurityKey);
		if (SCWebErrorCode == 0) {
			LitJson.JsonData data = json ["data"] ["gacha_result"];
			GachaResult result = new GachaResult ();
			GachaResultDetail detail = result.gachaResultDetail;
			// Rewards are added in response order.
			foreach (LitJson.JsonData dataGetResult in data ["get_results"]) {
				detail.getResults.Add (CopyJsonToReward (dataGetResult, new GetRewardList ()));
			}
			// Each battle entry holds the life and text from before and after the fight, read from
			// its nested before_data and after_data objects.
			foreach (LitJson.JsonData dataBattle in data ["battle_results"]) {
				BattleResult battle = new BattleResult ();
				GetInt (ref battle.id, dataBattle, "id");
				GetBool (ref battle.winFlg, dataBattle, "win_flg");
				GetInt (ref battle.beforeData.life, dataBattle, "before_data", "life");
				GetStr (ref battle.beforeData.text, dataBattle, "before_data", "text");
				GetInt (ref battle.afterData.life, dataBattle, "after_data", "life");
				GetStr (ref battle.afterData.text, dataBattle, "after_data", "text");
				detail.battleResults.Add (battle);
			}
			foreach (LitJson.JsonData dataAttack in data ["attack_list"]) {
				AttackList attack = new AttackList ();
				GetInt (ref attack.id, dataAttack, "id");
				GetInt (ref attack.damage, dataAttack, "damage");
				GetInt (ref attack.atackEffect, dataAttack, "atack_effect");
				GetInt (ref attack.atackScale, dataAttack, "atack_scale");
				detail.attackList.Add (attack);
			}
			// The boss values are single fields on gacha_result itself, not values kept per entry.
			GetInt (ref detail.bossBattleAssetNo, data, "boss_battle_asset_no");
			GetInt (ref detail.bossMaxLife, data, "boss_max_life");
			GetInt (ref detail.bossResultAssetNo, data, "boss_result_asset_no");
			GetInt (ref detail.carryOverDamage, data, "carry_over_damage");
			GameManager.Instance.GameData.gachaResult = result;
		}
		return (NetworkSCWebError)SCWebErrorCode;
	}
}
