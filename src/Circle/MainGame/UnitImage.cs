/*
 * Requests a unit's sprite asynchronously and assigns it to this object's Image when it arrives.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Circle.MainGame
{
	/// <summary>
	/// 攻撃するユニットの立ち絵
	/// </summary>
	public class UnitImage : MonoBehaviour
	{
		public void SetImageAsync(int unitId)
		{
			GameManager.Instance.UnitImageMaster.StartGetImageAsync(unitId, sprite => GetComponent<Image>().sprite = sprite);
		}
	}
}
