/*
 * Holds one Unity asset with a fixed table of player records and two sprite sets. Callers read a
 * record by index through GetPlayerData, and read the public sprite arrays directly.
 */
using UnityEngine;

namespace Circle.Data
{
	public class PlayerData : ScriptableObject
	{
		[SerializeField]
		private Data[] playerData = new Data[]
		{
			new Data() { Name = "たろう",	Hp = 100 ,AvatarID =0 },
			new Data()	{ Name = "はなこ",		Hp = 100 ,AvatarID =0},
			new Data()	{ Name = "じろう",	Hp = 100 ,AvatarID =0},
			new Data()	{ Name = "さぶろう",		Hp = 100 ,AvatarID =0}
		};


		[SerializeField]
		public Sprite[] playerSprite;

		[SerializeField]
		public SpriteTable[] playerSprites;


		public PlayerData()
		{
		}


		/// <summary>
		/// The index must lie within the serialized array, four entries by default. Because Data is
		/// a struct, the caller gets a copy, so changing it leaves the asset unchanged.
		/// </summary>
		public Data GetPlayerData(int index)
		{
			return playerData[index];
		}

		[System.Serializable]
		public struct Data
		{
			public string Name;
			public int UnitID;
			public int Hp;
			public int AvatarID;
		}


		[System.Serializable]
		public struct SpriteTable
		{
			public Sprite Normal;
			public Sprite Good;
			public Sprite Bad;

		}

	}
}
