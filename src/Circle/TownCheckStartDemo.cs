/*
 * Checks on return to town whether an area's opening demo story should play. This happens only
 * when the town is unlocked and the move demo flag is off. It walks the area master in order and
 * counts the player's chapters in each area. It stops at the first area whose count reaches its
 * num but which is uncleared. It starts the demo for the first area before that point with a
 * chapter and no demo flag. Otherwise the stored callback runs at once.
 */
using Circle.Common;
using Circle.Data;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Circle
{
	/// <summary>
	/// はじめての街で街に戻ったとき、デモストーリーを再生するかチェックして実行する
	/// </summary>
	public class TownCheckStartDemo : MonoBehaviour
	{
		private Action callbackDemoEnd;

		/// <summary>
		/// デモストーリー再生処理
		/// </summary>
		public void CheckDemo(Action callback)
		{
			Debug.Log("CheckDemo");

			this.callbackDemoEnd = callback;

			if (GameManager.Instance.GameData.progress[Progress.N_TownUnlock] &&
				!this.gameObject.GetComponent<Town>().GetMoveDemoFlag())
			{
				Dictionary<int, AreaMasterData> areaData = GameManager.Instance.AreaMaster.GetAreaMaster();

				int indexCnt = 0;
				foreach (var data in areaData)
				{
					int chapterCnt = 0;
					foreach (var chapterData in GameManager.Instance.GameData.chapterList.Keys)
					{
						if (data.Value.areaId == int.Parse(GameManager.Instance.GameData.chapterList[chapterData].areaId))
						{
							// For the area at index 1, chapters are counted only once Scenario1105
							// progress is set.
							if (indexCnt == 1 &&
								!GameManager.Instance.GameData.progress[Progress.N_Scenario1105])
							{
								continue;
							}
							chapterCnt++;
						}
					}
					Debug.Log(data.Value.areaName + "  id = " + data.Value.areaId + "  num = " + data.Value.num + "  count = " + chapterCnt + "  Clear = " + UserDataLoader.SaveData.IsAreaClearFlag[indexCnt]);

					//今回のチャプターの数と見たチャプターの数が等しくなったらブレーク
					//　チャプターをクリエしていないのにデモを見ているのはここでストップ
					if (chapterCnt >= data.Value.num && !UserDataLoader.SaveData.IsAreaClearFlag[indexCnt])
					{
						break;
					}

					if (chapterCnt >= 1 && !UserDataLoader.SaveData.IsAreaDemoFlag[indexCnt])
					{
						PopupManager.ShowNowLoading(false);
						PopupManager.ShowSceneLoading(false);
						this.gameObject.GetComponent<TownStartAction>().SetDemoSenario(indexCnt, data.Value.startScenarioId);
						this.gameObject.GetComponent<Town>().objDemo.GetComponent<StartDemoController>().StartDemo(data.Value.areaName, this.CallbackDemoEnd);
						// Returns without the callback, since StartDemo was given CallbackDemoEnd
						// to run later.
						return;
					}
					indexCnt++;
				}
			}

			this.CallbackDemoEnd();
		}

		//デモストーリー終了時
		//エリアアンロックPopupの再生等を行う
		public void CallbackDemoEnd()
		{
			if (callbackDemoEnd != null)
			{
				callbackDemoEnd();
			}
		}
	}
}
