/*
 * Holds the layer numbers the game uses and sets a layer on an object and every descendant,
 * recursing through children.
 */
using UnityEngine;

namespace Circle
{
	// ゲームで使うレイヤー
	public static class GameLayer
	{
		public enum Name
		{
			Default = 0,
			UI = 5,
			BGEffect = 8,
		}
	}

	// レイヤーをまとめて設定する
	public static class LayerHelper
	{
		// go とその子すべてを layer にする
		public static void SetLayer(GameObject go, GameLayer.Name layer)
		{
			go.layer = (int)layer;
			foreach (Transform child in go.transform) {
				SetLayer(child.gameObject, layer);
			}
		}
	}
}
