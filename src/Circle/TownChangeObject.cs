/*
 * Swaps UI sprites under a root object for season-specific ones from the asset bundle named
 * "town/" plus the season name. SetSeasonName must come first. LoadTownAssetBundle then loads that
 * bundle, and ChangeObject maps each base sprite name to a sprite built from the bundle texture of
 * the same name. It then walks the root's hierarchy, replacing every matching Image sprite. With
 * no season name set, loading only runs the callback and ChangeObject does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Circle
{
    /// <summary>
    /// オブジェクトの画像を変更する
    /// </summary>
    public class TownChangeObject : MonoBehaviour
    {
		[SerializeField]
        public Sprite[] spriteBase;
		[SerializeField]
		public GameObject objChangeAssetRoot;

		private string seasonName;

		/// <summary>
		/// This map is keyed by base sprite name. Dictionary.Add throws on a key already present,
		/// so a second GetTownSprite call on the same instance throws on its first name.
		/// </summary>
		private Dictionary<string, Sprite> objectSprite = new Dictionary<string, Sprite>();

		//第n部の名前をセット
		public void SetSeasonName(string name)
        {
            Debug.Log("SetSeasonName = " + name);
            seasonName = name;
        }

		public IEnumerator LoadTownAssetBundle(System.Action callback = null)
		{
			Debug.Log("LoadTownAssetBundle");
			if (string.IsNullOrEmpty(seasonName))
			{
				if (callback != null)
				{
					callback();
				}
				yield break;
			}

			AssetBundleManager abm = GameManager.Instance.GetComponent<AssetBundleManager>();
			string bundle = "town/" + seasonName;

			yield return abm.LoadAssetBundle(bundle, null);
			if (callback != null)
			{
				callback();
			}
		}

		/// <summary>
		/// 指定された差分オブジェクトに変更
		/// </summary>
		public void ChangeObject()
        {
            if (string.IsNullOrEmpty(seasonName))
                return;
            GetTownSprite();
            ChangeObjectAsset(objChangeAssetRoot.transform);
        }

		//spriteの読み込み
		public void GetTownSprite()
		{
			for (int i = 0;i < spriteBase.Length;i++)
			{
				//イメージの入れ替え
				string tmpName = spriteBase[i].name;
				Debug.Log("GetTownSprite Name[" + i + "] = " + tmpName);
				AssetBundleManager abm = GameManager.Instance.GetComponent<AssetBundleManager>();
				// Each name in spriteBase must also be the name of a texture in the season bundle.
				Texture2D tex = abm.LoadAsset<Texture2D>("town/" + seasonName, tmpName);
				// The new sprite covers the whole texture and has a centred pivot (0.5, 0.5).
				Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
				
				objectSprite.Add(tmpName, sprite);
			}
		}


		/// <summary>
		/// 指定した差分に含まれるアセットを検索して変更
		/// </summary>
		public void ChangeObjectAsset(Transform tf)
        {
            // Depth-first: each child's Image is checked, then its own children, so images at any
            // depth are reached. Images without a sprite, or whose sprite name has no match, are
            // left unchanged.
            foreach (Transform child in tf)
            {
                	// 画像の変更
	        		var image = child.gameObject.GetComponent<Image>();
		        	if (image != null && image.sprite != null)
		        	{
		        		var tmpName = image.sprite.name;
					if (objectSprite.ContainsKey(tmpName))
                    {
                        image.sprite = objectSprite[tmpName];
                    }
        		}

	        	// 再起呼び出し
	        	ChangeObjectAsset(child);
	        }
        }


	private void Start()
	{

	}

	private void Update()
	{

	}
}
}
