/*
 * Looks up a currency's name and unit by ID in a serialized list. List.Find scans the list in
 * order and returns null when no entry matches.
 */
namespace Circle.Data
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	// ゲーム内通貨（強化Pt・共鳴素材など）の名前と単位のマスター
	public class ItemGameMoneyMaster : ScriptableObject
	{
		[SerializeField]
		private List<ItemGameMoney> data = new List<ItemGameMoney>();

		public ItemGameMoney GetItemGameMoney(int id)
		{
			return data.Find(d => d.Id == id);
		}

		[Serializable]
		public class ItemGameMoney
		{
			public int Id;
			public string Name;
			public string Unit;
		}
	}
}
