/*
 * Fills a ten-row ranking popup from the game data's ranker list and lets the player open a chosen
 * ranker's team info or leader unit detail. SetRanker must run first: it stores the unit detail
 * object and close callback, fills the rows, removes unused ones, then plays the panel-in
 * animation. Row buttons pass a 1-based number, read as list index num - 1. Closing plays the out
 * animation, after which the stored callback runs and the popup destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using TMPro;
using Circle.Data;

namespace Circle {
	public class PlayerRanker : MenuBase {
		/// <summary>
		/// Fixed row count; every per-row UI array below is sized to it.
		/// </summary>
		public const int RankingRankerNum = 10;
	
		public TextMeshProUGUI[] userRanks = new TextMeshProUGUI[RankingRankerNum];
		public TextMeshProUGUI[] userNames = new TextMeshProUGUI[RankingRankerNum];
		public TextMeshProUGUI[] userLevels = new TextMeshProUGUI[RankingRankerNum];
		public TextMeshProUGUI[] userPoints = new TextMeshProUGUI[RankingRankerNum];
		public Image[] userLeaders = new Image[RankingRankerNum];
		public GameObject[] userLeaderBonuses = new GameObject[RankingRankerNum];
		public GameObject teamInfoPrefab;

		private GameObject unitDetail;
		private UserUnitList leaderUnit;
		private Action closeCallback;
	
		public void SetRanker(GameObject unitDetail, Action callback) {
			this.unitDetail = unitDetail;
			closeCallback = callback;
	
			List<RankerList> rankerList = GameManager.Instance.GameData.totalAroundList;
			for (int i = 0; i < RankingRankerNum; i++) {
				if (i < rankerList.Count) {
					userRanks[i].text = rankerList[i].rank.ToString() + "\n位";
					userNames[i].text = rankerList[i].peopleDetail.name;
					userLevels[i].text = string.Format("Lv.{0:0}", rankerList[i].peopleDetail.userLevel);
					// Groups digits in threes but always shows at least one digit, so 1234567
					// becomes "1,234,567" and 0 becomes "0".
					userPoints[i].text = string.Format("{0:###,###,###,###,##0}", rankerList[i].score);
					userLeaders[i].sprite = GameManager.Instance.UnitIconImageMaster.GetImage(rankerList[i].peopleDetail.mstCardIds[0]);
					userLeaderBonuses[i].SetActive(GameManager.Instance.UnitMaster.IsBonusUnit(rankerList[i].peopleDetail.mstCardIds[0]));
				} else {
					// Removes the whole row, the name text's grandparent; with 7 rankers, rows 7
					// to 9 are destroyed.
					Destroy(userNames[i].transform.parent.parent.gameObject);
				}
			}
	
			PanelIn();
		}
	
		public void OnOpenTeamInfo(int num) {
			// Hides the ranking while team info is open; the callback shows it again.
			gameObject.SetActive(false);
			Transform t = Instantiate(teamInfoPrefab).transform;
			t.SetParent(transform.parent);
			t.SetAsLastSibling();
			t.localScale = Vector3.one;
			t.localPosition = Vector3.zero;
			// Row number 1 maps to list index 0.
			t.GetComponent<TeamInfo>().SetTeamInfo(GameManager.Instance.GameData.totalAroundList[num - 1].peopleDetail, () => {
				gameObject.SetActive(true);
			}, false);
		}
	
		public void OnOpenLeaderUnitDetail(int num) {
			SetLeaderUnit(GameManager.Instance.GameData.totalAroundList[num - 1].peopleDetail);
			unitDetail.GetComponent<UnitDetail>().SetUnitDetail(leaderUnit, false, "se_popup_02");
		}
	
		public void OnClosePopup() {
			PanelOut(null);
		}
	
		protected override void OnEndOutAnim() {
			closeCallback();
			Destroy(gameObject);
		}

		/// <summary>
		/// Builds the leader from index 0 of each per-card array, the same card whose icon
		/// SetRanker shows.
		/// </summary>
		private void SetLeaderUnit(PeopleDetail detail) {
			leaderUnit = new UserUnitList();
			leaderUnit.id = detail.mstCardIds[0];
			leaderUnit.unitLevel = detail.unitLevel[0];
			leaderUnit.unitLevelMax = detail.unitLevelMax[0];
			leaderUnit.reinforceCount = detail.reinforceCount[0];
			leaderUnit.nextExp = detail.nextExp[0];
			leaderUnit.life = detail.lifes[0];
			leaderUnit.power = detail.powers[0];
		}

		void Start() {
		}

		void Update() {
		}
	}
}
