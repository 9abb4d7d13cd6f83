/*
 * Builds sprites from scenario textures loaded through the game's asset bundle manager and caches
 * each one by image id, so a repeated id returns the stored sprite.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Circle.Data
{
    public class ScenarioImageMaster : MonoBehaviour
    {
        [SerializeField]
        private Dictionary<int, Sprite> images = new Dictionary<int, Sprite>();

        public Sprite GetImage(int imageId)
        {
            if (!images.ContainsKey(imageId))
            {
                // Pads the id to three digits, so 7 gives EPS_IMG007 and 1234 gives EPS_IMG1234.
                string path = "EPS_IMG" + string.Format("{0:D3}", imageId);
                AssetBundleManager abm = GameManager.Instance.GetComponent<AssetBundleManager>();
                Texture2D texture = abm.LoadAsset<Texture2D>("scenarioimage", path);
                Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                images.Add(imageId, sprite);
            }
            return images[imageId];
        }
    }
}
