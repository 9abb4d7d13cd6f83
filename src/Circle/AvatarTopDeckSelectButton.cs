/*
 * Stores which scene manager, deck and slot position an icon belongs to; SetDeckButton sets all
 * three together.
 */
using UnityEngine;

namespace Circle
{
	/// <summary>トップ画面のセットのパーツアイコン。どのセットのどの部位かを持つ</summary>
	public class AvatarTopDeckSelectButton : MonoBehaviour
	{
		public Avatar sceneManager;
		public int deckNum;
		public int pos;

		public void SetDeckButton(Avatar avatar, int deck, int position)
		{
			sceneManager = avatar;
			deckNum = deck;
			pos = position;
		}
	}
}
