/*
 * Loads unit portraits from the "unit" asset bundle and picks a display scale from the unit's
 * master size.
 */
namespace Circle.Data
{
	using System;
	using UnityEngine;

	// ユニットの立ち絵。GameManager と同じオブジェクトに付く
	public class UnitImageMaster : MonoBehaviour
	{
		private string assetBundleName = "unit";

		// ユニット mstUnitId の立ち絵を非同期で読み、読み終えたら callback に渡す（無ければ null）
		public void StartGetImageAsync(int mstUnitId, Action<Sprite> callback)
		{
			AssetBundleManager abm = GameManager.Instance.GetComponent<AssetBundleManager>();
			// The coroutine runs on this component, so it stops if this object is deactivated or
			// destroyed. Unit 42 loads "unit0042".
			StartCoroutine(abm.LoadAssetAsync<Sprite>(this.assetBundleName, string.Format("unit{0:D4}", mstUnitId), callback));
		}

		// 攻撃のときの立ち絵の大きさ。大きい画像ほど縮める
		public float GetImageScale(int mstUnitId)
		{
			// Size M, or any value not listed, falls through to 1; L gives 0.75 and X gives 0.5.
			switch (GameManager.Instance.UnitMaster.GetUnit(mstUnitId).Size)
			{
				case UnitMaster.UnitSize.L: return 0.75f;
				case UnitMaster.UnitSize.X: return 0.5f;
			}
			return 1f;
		}
	}
}
