/*
 * Looks up a leader skill's name and text by ID. List.Find scans the serialized list in order and
 * returns null when no entry has that ID.
 */
namespace Circle.Data
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	// リーダースキルの名前と説明のマスター
	public class LeaderSkillMaster : ScriptableObject
	{
		[SerializeField]
		private List<SkillData> data = new List<SkillData>();

		public SkillData GetSkillData(int id)
		{
			return data.Find(d => d.Id == id);
		}

		[Serializable]
		public class SkillData
		{
			public int Id;
			public string Name;
			public string Text;
		}
	}
}
