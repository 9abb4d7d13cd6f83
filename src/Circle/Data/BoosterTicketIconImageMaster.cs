/*
 * Maps booster ticket ids to icon sprites through a list edited on a ScriptableObject asset,
 * falling back to the list's first entry for unknown ids.
 */
namespace Circle.Data
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	[CreateAssetMenu(menuName = "CreateScriptableObject/BoosterTicketIconImageMaster", fileName = "BoosterTicketIconImageMaster")]
	public class BoosterTicketIconImageMaster : ScriptableObject
	{
		[SerializeField]
		private List<BoosterTicketIconData> data = new List<BoosterTicketIconData>();

		public Sprite GetImage(int ticketId)
		{
			// This is a linear search, and with duplicate ids the first matching entry wins.
			var ticketData = data.Find(d => d.TicketId == ticketId);

			if (ticketData == null)
			{
				Debug.LogErrorFormat("登録されていないBoosterTicketIconImage:{0}", ticketId);
				return data[0].Sprite;
			}
			return ticketData.Sprite;
		}

		[Serializable]
		public class BoosterTicketIconData
		{
			public int TicketId;
			public Sprite Sprite;
		}
	}
}
