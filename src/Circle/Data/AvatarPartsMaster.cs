/*
 * Several ScriptableObject masters, each holding a serialized list. Parts and icons are searched
 * linearly with List.Find, so a missing id gives null, and the icon lookup then returns a null
 * sprite. AreaMaster instead builds a dictionary keyed by area id.
 */
namespace Circle.Data
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// アバターパーツのマスター。部位は 1..10 (頭、インナー、アウター、ボトムス、くつ、頭・顔・体・手・背中アクセ)
	/// セットパーツは SetPartsIds の部位もまとめて覆う
	/// </summary>
	public class AvatarPartsMaster : ScriptableObject
	{
		[SerializeField]
		private List<AvatarParts> data = new List<AvatarParts>();

		public AvatarParts GetAvatarParts(int partsId)
		{
			// Find returns the first match, so with repeated ids later entries are never returned;
			// absent ids give null.
			return data.Find(d => d.Id == partsId);
		}

		[Serializable]
		public class AvatarParts
		{
			public int Id;
			public string Name;
			public int MainPartsId;			// 本体の部位
			public int[] SetPartsIds;		// 覆う部位
		}
	}

	/// <summary>アバターパーツのアイコン</summary>
	public class AvatarPartsIconImageMaster : ScriptableObject
	{
		[SerializeField]
		private List<IconData> data = new List<IconData>();

		public Sprite GetImage(int partsId)
		{
			var icon = data.Find(d => d.PartsId == partsId);
			return (null != icon) ? icon.Sprite : null;
		}

		[Serializable]
		public class IconData
		{
			public int PartsId;
			public Sprite Sprite;
		}
	}

	/// <summary>街のエリアのマスター。並びはセーブデータのエリアフラグの並び</summary>
	public class AreaMaster : ScriptableObject
	{
		[SerializeField]
		private List<AreaMasterData> data = new List<AreaMasterData>();

		public Dictionary<int, AreaMasterData> GetAreaMaster()
		{
			var areas = new Dictionary<int, AreaMasterData>();
			foreach (var area in data) {
				// Dictionary.Add throws on a repeated areaId, so ids in the list must be unique; a
				// new dictionary is built on every call.
				areas.Add(area.areaId, area);
			}
			return areas;
		}
	}

	[Serializable]
	public class AreaMasterData
	{
		public int areaId;
		public int num;					// エリアのチャプター数
		public string areaName;
		public int startScenarioId;		// エリアのはじめのデモ
	}
}
