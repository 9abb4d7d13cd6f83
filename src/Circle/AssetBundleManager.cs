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

		/// <summary>バンドルを読み込み、読み終えたら callback を呼ぶ。中身は Resources にあるので読み込むものはない</summary>
		public IEnumerator LoadAssetBundle(string bundleName, Action callback)
		{
			yield return null;
			if (callback != null) {
				callback();
			}
		}

		/// <summary>バンドル bundleName のアセット assetName。見つからなければ null</summary>
		public T LoadAsset<T>(string bundleName, string assetName) where T : UnityEngine.Object
		{
			return Resources.Load<T>(bundleName + "/" + assetName);
		}
	}
}
