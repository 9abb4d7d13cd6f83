using System;
using System.Collections;
using UnityEngine;

namespace Circle
{
	/// <summary>
	/// アセットバンドルからアセットを読み込むマネージャー。GameManager と同じオブジェクトに付く
	/// バンドルの中身は Resources の「バンドル名/アセット名」に置かれている
	/// </summary>
	public class AssetBundleManager : MonoBehaviour
	{
		/// <summary>
		/// バンドル bundleName のアセット assetName を非同期で読み込み、読み終えたら callback に渡す
		/// 見つからなければ null を渡す
		/// </summary>
		public IEnumerator LoadAssetAsync<T>(string bundleName, string assetName, Action<T> callback) where T : UnityEngine.Object
		{
			ResourceRequest request = Resources.LoadAsync<T>(bundleName + "/" + assetName);
			yield return request;

			callback(request.asset as T);
		}

		// アセットバージョンリストの読み込み：リトライを続ける時間、1回の待ち時間、リトライの間隔（秒）
		public static float TimeLimit = 30f;
		public static float TimeOut = 10f;
		public static float RetryInterval = 1f;

		/// <summary>
		/// 読み込み失敗のダイアログを出し、リトライが押されるまで待つ
		/// </summary>
		public static IEnumerator ShowRetryDialog()
		{
			bool retry = false;
			Circle.Common.PopupManager.Instance.ShowPopup("通信エラー", "データの読み込みに失敗しました", Circle.Common.PopupMode.Custom, (int id) => { retry = true; }, "リトライ", string.Empty, string.Empty, false, false);
			yield return new WaitUntil(() => retry);
		}
	}
}
