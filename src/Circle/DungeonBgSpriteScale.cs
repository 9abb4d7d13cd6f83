/*
 * Scales the object so that its child sprite's pixel height fits the main camera's orthographic
 * view height.
 */
using UnityEngine;

namespace Circle
{
	/// <summary>背景のスプライトを画面の高さに合わせて拡大する</summary>
	public class DungeonBgSpriteScale : MonoBehaviour
	{
		public void SetupLocalScale()
		{
			var sprite = GetComponentInChildren<SpriteRenderer>().sprite;
			// Max keeps the divisor at least 1; orthographic size 5 and sprite height 100 give a
			// scale of 0.1.
			float scale = Camera.main.orthographicSize * 2f / Mathf.Max(1f, sprite.rect.height);
			transform.localScale = new Vector3(scale, scale, 1f);
		}
	}
}
