/*
 * Shows one battle unit's icon and a label built from its master data, and offers a flash tween
 * and a skill indicator toggle.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Circle.MainGame
{
	/// <summary>
	/// バトルのユニットのアイコン。レアリティの星と属性を出し、選ばれると光る
	/// </summary>
	public class Unit : MonoBehaviour
	{
		public Image icon;
		public TextMeshProUGUI label;
		public GameObject skillIndicator;

		public int UnitId { get; private set; }

		public void Initialize(int player, int slot, int id)
		{
			UnitId = id;
			var unit = GameManager.Instance.UnitMaster.GetUnit(id);
			icon.sprite = GameManager.Instance.UnitIconImageMaster.GetImage(id);
			// One star per rarity value, e.g. rarity 3 gives three stars.
			label.text = string.Format("{0} {1} {2}", unit.Name, new string('★', (int)unit.Rarity), unit.Element);
			skillIndicator.SetActive(false);
		}

		public Tween FlashIcon()
		{
			icon.color = Color.white;
			// Alpha resets to full, dips to 0.3 and comes back over two 0.1 s yoyo loops.
			return icon.DOFade(0.3f, 0.1f).SetLoops(2, LoopType.Yoyo);
		}

		/// <summary>
		/// スキル発動可能の表示。表示を変えたら true
		/// </summary>
		public bool DispSkillIndicator(bool disp)
		{
			bool changed = skillIndicator.activeSelf != disp;
			skillIndicator.SetActive(disp);
			return changed;
		}
	}
}
