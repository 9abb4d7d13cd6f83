/*
 * Runs the download step before the quiz. Start fades in, sums the sizes of asset bundles not yet
 * cached, and asks the player through CheckDownload whether to go ahead. Agreeing sends two
 * chained server requests and then starts the download coroutine, whose completion calls the quiz
 * sequence's EndDownload. A local wait flag, cleared from callbacks, makes the coroutine pause at
 * each stage.
 */
using System.Collections;
using DG.Tweening;
using Circle.Common;
using Circle.Common.SCWeb;
using UnityEngine;

namespace Circle
{
	//------------------------------------------------------------------------------------------
	/// <summary>
	/// ダウンロードクイズ制御
	/// </summary>
	public class DownloadQuiz : MonoBehaviour
	{
		//------------------------------------------------------
		// Public変数
		//------------------------------------------------------
		public DownloadQuizSequence quizSequence;
		public Init.ShowProgressBar inputProgress;

		//------------------------------------------------------------------------------------------
		/// <summary>
		/// Use this for initialization
		/// </summary>
		IEnumerator Start()
		{
			bool wait = true;
			SequenceManager.Instance.frontPanel.GetComponent<UnityEngine.UI.Image>().color = Color.black;
			// Each wait loop checks the flag once per frame until a callback clears it.
			SequenceManager.Instance.Fade(0, 0.25f).OnComplete(() =>
			{
				wait = false;
			});
			while (wait) yield return null;

			//----------------------------------------------------
			// ダウンロードサイズチェック
			//----------------------------------------------------
			wait = true;
			AssetBundleManager abm = GameManager.Instance.GetComponent<AssetBundleManager>();
			string[] assetBundles = abm.GetNoCachedAssetBundles(abm.GetAllAssetBndules());
			long size = abm.GetAssetBundleSize(assetBundles);

			// The flag is cleared only after ProgressSet, the second request, responds, so both
			// requests must finish before the download starts.
			CheckDownload(size, () =>
			{
				PopupManager.ShowNowLoading(true);
				NetworkSCWebManager.Instance.TutorialStarter(1, (NwSCWebRequestBase req1) =>
				{
					NetworkSCWebManager.Instance.ProgressSet(Data.Progress.N_Gacha, (req2) =>
					{
						wait = false;
						PopupManager.ShowNowLoading(false);
					});
				});
			});
			while (wait) yield return null;

			//----------------------------------------------------
			// アセットダウンロード
			//----------------------------------------------------
			StartCoroutine(inputProgress.DoStartDownload(() =>
			{
			}, () =>
			{
				//----------------------------------------------------
				// ダウンロード完了演出
				//----------------------------------------------------
				quizSequence.EndDownload();
			}));
			wait = true;

			//-----------------------------------------------------
			yield return new WaitForSeconds(3f);
			quizSequence.gameObject.SetActive(true);
		}

		//------------------------------------------------------------------------------------------
		/// <summary>
		/// Update is called once per frame
		/// </summary>
		void Update()
		{
		}

		//-----------------------------------------------------------
		void CheckDownload(long size, System.Action agreeCallback)
		{
			// ダウンロードサイズの算出
			float download_size = Mathf.Max((float)(0.00000095367431640625 * size), 0.1f);
			string size_original = string.Empty;
			
			if (download_size >= 100f)
			{
				size_original = string.Format("<line-height=95%><color=#cb2f2fff><size=28>約{0}MB</size></color>", (int)download_size);
			}
			else
			{
				size_original = string.Format("<line-height=95%><color=#cb2f2fff><size=28>約{0:f1}MB</size></color>", download_size);
			}

			// ダウンロード時間の目安算出
			float tdata3G = 1.5f;
			float tdataWiFi = 40f;
			// Rates are megabits per second turned into bytes per minute. At 1.5 that is 11796480,
			// so 52428800 bytes takes about 4.4 and shows 4 minutes. At 40 the result is under 1
			// and is raised to 1.
			float time3G = Mathf.Max((size / (tdata3G * (1024 * 1024) / 8 * (60 / 1))), 1.0f);
			float timeWiFi = Mathf.Max((size / (tdataWiFi * (1024 * 1024) / 8 * (60 / 1))), 1.0f);
			
			string strTime = string.Format("</line-height><line-height=70%><color=#434343ff><size=18><時間の目安>\n3G回線：約{0}分\nWi-Fi環境：約{1}分<color=#cb2f2fff> (推奨)</color></size></color></line-height>"
															, (int)time3G, (int)timeWiFi);

			string popupDescriptionUpper = size_original;
			string popupDescriptionLower = "<size=28>のデータをダウンロードします。\nよろしいですか？</size><size=18>\n</size>" + strTime;

			string strText = popupDescriptionUpper + popupDescriptionLower;

			SoundManager.Instance.Play("se_popup_02");
			PopupManager.Instance.ShowPopupYesNo(string.Empty, strText,
			(int num) => {
				// Only the choice numbered 1 counts as agreement.
				if (num == 1)
				{
					SoundManager.Instance.Play("se_ok_03");

					if (agreeCallback != null)
					{
						agreeCallback();
					}
				}
				else
				{
					SoundManager.Instance.Play("se_popup_01");

					PopupManager.Instance.ShowPopupYes(string.Empty, "通信状況により時間がかかる場合が\nあります\nWiFi環境など通信状態の良い環境で\nダウンロードを行ってください", (int num1) =>
					{
						// Declining shows a notice and then asks again, so the popup repeats until
						// the player agrees, and Start stays blocked in the meantime.
						CheckDownload(size, agreeCallback);
					});
				}
			}, false);
		}
	}
}
