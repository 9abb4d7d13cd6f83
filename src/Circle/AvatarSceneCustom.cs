/*
 * Each Set method updates this screen's own widget and, when flag is true, calls the top screen's
 * matching method with flag false. An update started here reaches the top screen once and does not
 * bounce back. Button presses are forwarded to the top screen unchanged.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

namespace Circle
{
	/// <summary>
	/// アバターの着せ替え画面。セットの切り替えはトップ画面の処理に任せ、トップ画面から同じ表示更新を受ける
	/// </summary>
	public class AvatarSceneCustom : MonoBehaviour
	{
		public Avatar sceneManager;
		public GameObject objCustomDeck;
		public GameObject objCustomDeckNum;
		public GameObject objTextCustomEvolutionPoint;
		public GameObject objEquipment;
		public GameObject[] objButtonCustomPartsTypeTab;

		/// <summary>
		/// Looked up afresh on every access from the scene manager's screen array at the Top slot.
		/// </summary>
		AvatarSceneTop Top { get { return sceneManager.objAvatarScene[(int)eAvatarScene.Top].GetComponent<AvatarSceneTop>(); } }

		public void ButtonDeckReview() { Top.ButtonDeckReview(); }

		public void ButtonDeckNext() { Top.ButtonDeckNext(); }

		public void SetDeckMove()
		{
			// Decks sit 570 units apart, so deck 0 is at x = -284 and deck 2 at -284 - 1140 =
			// -1424, reached over one second.
			objCustomDeck.transform.DOLocalMove(new Vector3(-284f - (570f * sceneManager.deckIndex), 0f, 0f), 1f).SetEase(Ease.OutExpo);
		}

		// flag が true ならトップ画面にも同じ更新をする (AvatarSceneTop と同じ決まり)
		public void SetStyleTab(int type, bool flag)
		{
			// This screen has no tab or deck image of its own, so these two only forward.
			if (flag) Top.SetStyleTab(type, false);
		}

		public void SetDeckImage(bool flag)
		{
			if (flag) Top.SetDeckImage(false);
		}

		public void SetDeckNum(int index, bool flag)
		{
			// Shown one-based out of a fixed 5; index 0 reads set 1/5.
			objCustomDeckNum.GetComponentInChildren<TextMeshProUGUI>().text = "セット " + (index + 1) + "/5";
			if (flag) Top.SetDeckNum(index, false);
		}

		public void SetEvolutionPoint(bool flag)
		{
			objTextCustomEvolutionPoint.GetComponent<TextMeshProUGUI>().text = sceneManager.GetEvolutionPoint();
			if (flag) Top.SetEvolutionPoint(false);
		}

		public void SetEquipment(bool flag)
		{
			// The equipment marker shows only while the displayed deck is the equipped deck.
			objEquipment.SetActive(sceneManager.deckIndex == sceneManager.equipDeckIndex);
			if (flag) Top.SetEquipment(false);
		}
	}
}
