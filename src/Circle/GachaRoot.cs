/*
 * Runs a gacha draw. The draw request goes to the server, and on success Show hides the result
 * list, loads the unit bundle in parallel and waits for the draw animation. It runs the boss
 * battle only when there are battle results, then rebuilds the result list from
 * GameData.gachaResult.
 */
using System.Collections;
using System.Collections.Generic;
using Circle.Common.SCWeb;
using Circle.Data;
using UnityEngine;

namespace Circle
{
	/// <summary>
	/// ガチャ画面のルート。抽選をサーバーに送り、結果（GameData.gachaResult）の演出、ボスバトル、結果一覧を順に見せる
	/// </summary>
	public class GachaRoot : MonoBehaviour
	{
		public static string assetBundleName = "gacha";	//!< ガチャのアセットバンドル名

		public GachaShowAnimation showAnimation;	//!< 抽選演出
		public GachaBattle battle;	//!< ボスバトル
		public GachaMaskTransition maskTransition;	//!< 場面転換のマスク（無い画面もある）
		public Transform resultListRoot;	//!< 結果一覧
		public GameObject resultUnitFramePrefab;	//!< 結果一覧のセル

		public bool isFirstGacha;	//!< チュートリアルの初回ガチャ
		public bool DownloadCompleted { get; private set; }	//!< 引いたユニットの画像を読み終えたか

		/// <summary>
		/// Read from GameData on every access rather than stored here.
		/// </summary>
		public GachaResult GachaResult { get { return GameManager.Instance.GameData.gachaResult; } }

		// ユニットの詳細ポップアップに渡すもの
		public class UnitDetailParam
		{
		}

		/// <summary>
		/// ガチャ mstLotId を count 回引くボタン
		/// </summary>
		public void OnClickDrawButton(int mstLotId, int count)
		{
			// A missing key counts as false, so the first draw needs N_Gacha set and N_TownUnlock
			// missing or false.
			var progress = GameManager.Instance.GameData.progress;
			// 初回ガチャはチュートリアルが初回ガチャまで進み、街がまだ開いていない時
			isFirstGacha = progress.ContainsKey(Progress.N_Gacha) && progress[Progress.N_Gacha]
				&& !(progress.ContainsKey(Progress.N_TownUnlock) && progress[Progress.N_TownUnlock]);
			NetworkSCWebManager.Instance.GachaDraw(mstLotId, count, request => {
				// On any error code nothing more happens: no animation and no result list.
				if (request.ErrorCode == NetworkSCWebError.NoError) {
					StartCoroutine(Show());
				}
			});
		}

		IEnumerator Show()
		{
			resultListRoot.gameObject.SetActive(false);
			// Started without waiting; DownloadCompleted lets other code check whether the unit
			// bundle has loaded.
			StartCoroutine(Download());
			bool shown = false;
			showAnimation.StartShowAnimation(() => shown = true);
			yield return new WaitUntil(() => shown);
			if (GachaResult.gachaResultDetail.battleResults.Count > 0) {
				yield return battle.Execute(this);
			}
			showAnimation.EndShowAnimation();
			ShowResultList();
		}

		IEnumerator Download()
		{
			DownloadCompleted = false;
			var abm = GameManager.Instance.GetComponent<AssetBundleManager>();
			yield return abm.LoadAssetBundle("unit");
			DownloadCompleted = true;
		}

		void ShowResultList()
		{
			// Old cells are destroyed first. Destroy takes effect at the end of the frame, so they
			// may still count as children during this frame.
			foreach (Transform child in resultListRoot) {
				Destroy(child.gameObject);
			}
			foreach (var getResult in GachaResult.gachaResultDetail.getResults) {
				var cell = Instantiate(resultUnitFramePrefab);
				cell.transform.SetParent(resultListRoot, false);
				cell.SetActive(true);
				cell.GetComponent<SimpleGachaResultUnitFrame>().Setup(getResult.unitDetail, getResult.unitSellFlg, null);
			}
			resultListRoot.gameObject.SetActive(true);
		}
	}
}
