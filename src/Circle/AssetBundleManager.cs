using System;
using System.Collections;
using System.IO;
using System.Linq;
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
			// バンドルからの読み込みは次のフレーム以降に終わる
			yield return null;
			yield return request;

			callback(request.asset as T);
		}

		/// <summary>
		/// バンドルを読み込む（中身は Resources に置かれているので、読み込み済みとして覚えるだけ）
		/// </summary>
		public IEnumerator LoadAssetBundle(string bundleName, Action<bool> callback = null)
		{
			yield return null;
			if (callback != null)
				callback(true);
		}

		/// <summary>
		/// バンドルを解放する
		/// </summary>
		public void UnloadAssetBundle(string bundleName)
		{
		}

		/// <summary>
		/// バンドル bundleName のアセット assetName をすぐに読み込む。見つからなければ null
		/// </summary>
		public T LoadAsset<T>(string bundleName, string assetName) where T : UnityEngine.Object
		{
			return Resources.Load<T>(bundleName + "/" + assetName);
		}

		/// <summary>
		/// バンドル bundleName のアセット assetName とそのサブアセットを読む
		/// </summary>
		public T[] LoadAssetWithSubAssets<T>(string bundleName, string assetName) where T : UnityEngine.Object
		{
			return Resources.LoadAll<T>(bundleName + "/" + assetName);
		}

		// ダウンロード済み（キャッシュ済み）を記録する PlayerPrefs のキー
		const string CachedKey = "AssetBundleCached_";

		/// <summary>
		/// 全バンドルの名前。Resources の下のフォルダがひとつのバンドル
		/// </summary>
		public string[] GetAllAssetBndules()
		{
			return Directory.GetDirectories(Resources.Root).Select(dir => Path.GetFileName(dir)).OrderBy(name => name).ToArray();
		}

		/// <summary>
		/// まだダウンロードしていないバンドルだけを返す
		/// </summary>
		public string[] GetNoCachedAssetBundles(string[] bundleNames)
		{
			return bundleNames.Where(name => PlayerPrefs.GetInt(CachedKey + name, 0) == 0).ToArray();
		}

		/// <summary>
		/// バンドルの合計サイズ（バイト）
		/// </summary>
		public long GetAssetBundleSize(string[] bundleNames)
		{
			return bundleNames.Sum(name => BundleFiles(name).Sum(file => new FileInfo(file).Length));
		}

		/// <summary>
		/// バンドルをダウンロードする。中身を1ファイルずつ読み、読み終えたらキャッシュ済みと記録する
		/// </summary>
		public IEnumerator DownloadAssetBundle(string bundleName)
		{
			foreach (string file in BundleFiles(bundleName))
			{
				File.ReadAllBytes(file);
				yield return null;
			}
			PlayerPrefs.SetInt(CachedKey + bundleName, 1);
			PlayerPrefs.Save();
		}

		string[] BundleFiles(string bundleName)
		{
			return Directory.GetFiles(Path.Combine(Resources.Root, bundleName), "*", SearchOption.AllDirectories);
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
