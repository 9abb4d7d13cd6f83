/*
 * Loads a sprite by bundle and asset name through the AssetBundleManager coroutine and puts it on
 * this object's Image, its SpriteRenderer, or both if both exist.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Circle
{
	/// <summary>
	/// 同じオブジェクトの Image か SpriteRenderer に、アセットバンドルの画像を読み込んで貼る
	/// </summary>
	public class ImageLoader : MonoBehaviour
	{
		public string assetBundleName;	//!< バンドル名
		public string assetName;	//!< 画像のアセット名

		public void Load()
		{
			var abm = GameManager.Instance.GetComponent<AssetBundleManager>();
			StartCoroutine(abm.LoadAssetAsync<Sprite>(assetBundleName, assetName, sprite => {
				var image = GetComponent<Image>();
				if (image != null) {
					image.sprite = sprite;
				}
				var spriteRenderer = GetComponent<SpriteRenderer>();
				if (spriteRenderer != null) {
					spriteRenderer.sprite = sprite;
				}
			}));
		}
	}
}
