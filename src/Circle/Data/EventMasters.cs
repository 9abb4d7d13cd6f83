/*
 * Three ScriptableObject masters, each a serialized list searched linearly with List.Find:
 * submission comments by type, supply items by id and supply icons by id. A missing comment yields
 * an empty string, and the other two yield null. With repeated keys the first entry always wins.
 */
namespace Circle.Data
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// サブクエスト(制覇条件)の文言マスタ
	/// </summary>
	public class SubmissionMaster : ScriptableObject
	{
		[SerializeField]
		private List<Submission> data = new List<Submission>();

		public string GetSubmissionComment(int submissionType)
		{
			var submission = data.Find(d => d.Type == submissionType);
			// Returns an empty string rather than null, so the result can go straight into a text
			// field.
			return submission == null ? string.Empty : submission.Comment;
		}

		[Serializable]
		public class Submission
		{
			public int Type;
			public string Comment;
		}
	}

	/// <summary>
	/// 支給品マスタ
	/// </summary>
	public class ItemSupplyMaster : ScriptableObject
	{
		[SerializeField]
		private List<SupplyInfo> data = new List<SupplyInfo>();

		// 登録されていなければ null
		public SupplyInfo GetItemSupply(int id)
		{
			return data.Find(d => d.Id == id);
		}

		[Serializable]
		public class SupplyInfo
		{
			public int Id;
			public string Name;
			public string Comment;
		}
	}

	/// <summary>
	/// 支給品アイコン画像マスタ
	/// </summary>
	public class ItemSupplyIconImageMaster : ScriptableObject
	{
		[SerializeField]
		private List<ItemSupplyIconData> data = new List<ItemSupplyIconData>();

		// 登録されていなければ null
		public Sprite GetImage(int supplyId)
		{
			var icon = data.Find(d => d.SupplyId == supplyId);
			return icon == null ? null : icon.Sprite;
		}

		[Serializable]
		public class ItemSupplyIconData
		{
			public int SupplyId;
			public Sprite Sprite;
		}
	}
}
