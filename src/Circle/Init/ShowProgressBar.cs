/*
 * Downloads every asset bundle that is not yet cached, one at a time. After each one it updates a
 * fill bar and a percent label from bytes done over total bytes.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Circle.Init
{
	/// <summary>
	/// まだダウンロードしていないアセットバンドルをダウンロードし、進み具合をバーと割合で表示する
	/// </summary>
	public class ShowProgressBar : MonoBehaviour
	{
		public Image progressBar;
		public TMPro.TextMeshProUGUI progressText;

		/// <summary>
		/// ダウンロードを始める時に onStart、全て終えた時に onDone を呼ぶ
		/// </summary>
		public IEnumerator DoStartDownload(Action onStart, Action onDone)
		{
			AssetBundleManager abm = GameManager.Instance.GetComponent<AssetBundleManager>();
			string[] bundles = abm.GetNoCachedAssetBundles(abm.GetAllAssetBndules());
			long total = abm.GetAssetBundleSize(bundles);
			long loaded = 0;

			onStart();
			SetProgress(0f);
			foreach (string bundle in bundles)
			{
				yield return abm.DownloadAssetBundle(bundle);
				loaded += abm.GetAssetBundleSize(new string[] { bundle });
				// For example, 30 of 120 size units done gives 0.25, shown as 25%. With nothing to
				// download the loop is skipped and the bar goes straight to full.
				SetProgress((float)loaded / total);
			}
			SetProgress(1f);
			onDone();
		}

		void SetProgress(float rate)
		{
			progressBar.fillAmount = rate;
			progressText.text = "ダウンロード中 " + (int)(rate * 100) + "%";
		}
	}
}
