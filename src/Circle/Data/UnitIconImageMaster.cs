namespace Circle.Data
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	// ユニットのアイコン画像のマスター
	public class UnitIconImageMaster : ScriptableObject
	{
		[SerializeField]
		private List<UnitIconData> data = new List<UnitIconData>();

		public Sprite GetImage(int unitId)
		{
			var iconData = data.Find(d => d.UnitId == unitId);
			if (iconData == null)
			{
				Debug.LogErrorFormat("登録されていないUnitIconImage:{0}", unitId);
				return null;
			}
			return iconData.Sprite;
		}

		[Serializable]
		public class UnitIconData
		{
			public int UnitId;
			public Sprite Sprite;
		}
	}
}
