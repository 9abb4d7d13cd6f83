/*
 * Builds asset names from numeric ids and event types, then loads background sprites and effect
 * prefabs from one asset bundle through the AssetBundleManager on GameManager. The bundle name
 * starts as "bg" and is replaced by LoadAssetBundle, which unloads the current bundle first. Each
 * getter reads from whatever bundle name is current. Only the event panel getter substitutes a
 * placeholder when loading fails.
 */
namespace Circle.Data
{
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// 各種背景画像管理用マスタ
	/// </summary>
	public class BgImageMaster : MonoBehaviour
	{
		private string assetBundleName = "bg";

		/// <summary>
		/// ダンジョン内の背景画像３枚
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public Sprite[] GetDungeonBg(int id)
		{
			// The id is zero-padded to three digits, so id 7 gives "BGD007".
			string spriteName = string.Format("BGD{0:D3}", id);

			AssetBundleManager assetBundleManager = GameManager.Instance.GetComponent<AssetBundleManager>();
			// Returns every sprite sub-asset stored under that name rather than a single sprite.
			Sprite[] sprites = assetBundleManager.LoadAssetWithSubAssets<Sprite>(this.assetBundleName, spriteName);

			return sprites;
		}

		/// <summary>
		/// バトル画面の背景画像
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public Sprite GetBattleBg(int id)
		{
			// Example: id 12 gives "BG012_battle".
			string spriteName = string.Format("BG{0:D3}_battle", id);

			AssetBundleManager assetBundleManager = GameManager.Instance.GetComponent<AssetBundleManager>();
			Sprite sprite = assetBundleManager.LoadAsset<Sprite>(this.assetBundleName, spriteName);

			return sprite;
		}

		/// <summary>
		/// バトル画面の背景の前面に表示するエフェクト
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public GameObject GetBattleBgEffect(int id)
		{
			// Example: id 3 gives "EF_battle_BGD003", looked up in the same bundle as the sprites.
			string take = string.Format("EF_battle_BGD{0:D3}", id);

			AssetBundleManager assetBundleManager = GameManager.Instance.GetComponent<AssetBundleManager>();
			GameObject cutInEffect = assetBundleManager.LoadAsset<GameObject>(this.assetBundleName, take);

			return cutInEffect;
		}

		/// <summary>
		/// ダンジョン内イベント時上下スプライト名
		/// </summary>
		/// <param name="eventType"></param>
		/// <returns></returns>
		public Sprite GetDungeonTopBottomPanelSprite(EventType eventType)
		{
			string spriteName = "TopBottmPanel_Top";  // 通常通路時

			// Event types other than EventB and EventC keep the default corridor sprite.
			switch (eventType)
			{
				case EventType.EventB: spriteName = "eventpanel_B"; break;
				case EventType.EventC: spriteName = "eventpanel_C"; break;
			}

			AssetBundleManager assetBundleManager = GameManager.Instance.GetComponent<AssetBundleManager>();
			Sprite sprite = assetBundleManager.LoadAsset<Sprite>(this.assetBundleName, spriteName);

			if (sprite == null)
			{
				Debug.LogErrorFormat("load failed:{0}", spriteName);
				// A 1x1 black sprite keeps callers from receiving null when the asset is missing.
				sprite = Sprite.Create(Texture2D.blackTexture, new Rect(0, 0, 1, 1), Vector2.zero);
			}

			return sprite;
		}

		/// <summary>
		/// アセットバンドルのロード
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public IEnumerator LoadAssetBundle(string name)
		{
			// The unload must come before the assignment, because UnloadAssetBundle releases the
			// bundle under the current name and then clears that name to empty.
			this.UnloadAssetBundle();
			this.assetBundleName = name;
			AssetBundleManager abm = GameManager.Instance.GetComponent<AssetBundleManager>();
			yield return abm.LoadAssetBundle(this.assetBundleName);
		}

		/// <summary>
		/// アセットバンドルのアンロード
		/// </summary>
		public void UnloadAssetBundle()
		{
			AssetBundleManager abm = GameManager.Instance.GetComponent<AssetBundleManager>();
			abm.UnloadAssetBundle(this.assetBundleName);
			// Until LoadAssetBundle runs again, the getters look up assets under an empty bundle
			// name.
			this.assetBundleName = string.Empty;
		}

		public enum DungeonSprites
		{
			Far,
			Main,
			Near,
		}
	}
}
