/*
 * Loads a unit icon sprite synchronously from the "unit" asset bundle by a zero-padded name; unit
 * 7 maps to "icon0007".
 */
namespace Circle.Data
{
	using UnityEngine;

	// ユニットのアイコン画像。GameManager と同じオブジェクトに付く
	public class UnitIconImageMaster : MonoBehaviour
	{
		private string assetBundleName = "unit";

		// ユニット mstUnitId のアイコン（無ければ null）
		public Sprite GetImage(int mstUnitId)
		{
			AssetBundleManager abm = GameManager.Instance.GetComponent<AssetBundleManager>();
			return abm.LoadAsset<Sprite>(this.assetBundleName, string.Format("icon{0:D4}", mstUnitId));
		}
	}
}
