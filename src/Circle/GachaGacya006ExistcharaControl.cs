/*
 * Shows one drawn unit from the gacha result. It passes the unit's details to the character
 * control and chooses the trigger by whether the unit is new.
 */
using System;
using UnityEngine;

namespace Circle
{
	/// <summary>
	/// 006 のキャラ出現。引いたユニットを GachaGacya006CharaControl で見せる。初めて入手したユニットは NEW の出るアニメーション
	/// </summary>
	public class GachaGacya006ExistcharaControl : MonoBehaviour
	{
		public GachaGacya006CharaControl charaControl;	//!< キャラ演出

		readonly int toCharaHash = Animator.StringToHash("ToChara");
		readonly int toCharaNewHash = Animator.StringToHash("ToCharaNew");

		public void ShowPanel()
		{
			gameObject.SetActive(true);
		}

		public void HidePanel()
		{
			gameObject.SetActive(false);
		}

		/// <summary>
		/// 結果の page 番目のユニットを見せ、終わったら onFinished を呼ぶ
		/// </summary>
		public void StartAction(Data.GachaResult result, int page, Action onFinished)
		{
			// page indexes getResults directly, so it must be below the number of results.
			var detail = result.gachaResultDetail.getResults[page].unitDetail;
			charaControl.Setup(detail);
			// firstFlg picks the trigger that shows NEW.
			charaControl.StartAction(onFinished, null, detail.firstFlg ? toCharaNewHash : toCharaHash);
		}
	}
}
