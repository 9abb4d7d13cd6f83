/*
 * Shows the damage with thousands separators, so 12345 reads as 12,345, then destroys its own
 * object one second later.
 */
using TMPro;
using UnityEngine;
using BattleData = Circle.Data.BattleData;

namespace Circle
{
	/// <summary>
	/// ガチャバトルのダメージ数字。表示して少しあとに消える
	/// </summary>
	public class GachaBattleDamageNumber : MonoBehaviour
	{
		[SerializeField] TextMeshProUGUI text;

		public void Disp(int damage, int elm, BattleData.Type type, bool critical)
		{
			text.text = damage.ToString("#,#0");
			Destroy(gameObject, 1.0f);
		}
	}
}
