/*
 * Unit buttons for the team-building and power-up screens. Each is set up either as a list entry
 * or as a team or selection slot, and forwards clicks to its screen. One of the two setters must
 * run before OnClick, because the setter stores the screen to call and decides which of its
 * methods the click reaches. Also holds the unit list's ScrollRect subclass and the tutorial step
 * that advances the unit screen's tutorial process.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Circle
{
	/// <summary>
	/// チーム編成の一覧とチーム枠のユニットボタン。押すと編成画面に選んだことを伝える
	/// </summary>
	public class UnitListSelectButton : MonoBehaviour
	{
		public bool selectFlag;
		/// <summary>
		/// Stays -1 until a setter runs. deckNum stays -1 for list buttons.
		/// </summary>
		public int listID = -1;
		public int deckNum = -1;

		Unit sceneManager;
		UnitSceneCustom sceneCustom;
		bool isDeck;

		public void SetSelectButton(Unit sceneManager, UnitSceneCustom sceneCustom, int listId)
		{
			this.sceneManager = sceneManager;
			this.sceneCustom = sceneCustom;
			this.listID = listId;
			isDeck = false;
		}

		public void SetDeckButton(Unit sceneManager, UnitSceneCustom sceneCustom, int deckIndex, int deckNum, int listId)
		{
			this.sceneManager = sceneManager;
			this.sceneCustom = sceneCustom;
			this.deckNum = deckNum;
			this.listID = listId;
			isDeck = true;
		}

		public void OnClick()
		{
			// A slot click passes only the button object. A list click also passes the unit id.
			if (isDeck)
				sceneCustom.UnitDeckSelect(gameObject);
			else
				sceneCustom.UnitListSelect(gameObject, listID);
		}
	}

	/// <summary>
	/// 強化画面の一覧と選択枠のユニットボタン
	/// </summary>
	public class UnitPowerUpSelectButton : MonoBehaviour
	{
		public bool selectFlag;
		public int listID = -1;

		Unit sceneManager;
		UnitScenePowerUp scenePowerUp;
		bool isDeck;

		public void SetSelectButton(Unit sceneManager, UnitScenePowerUp scenePowerUp, int listId)
		{
			this.sceneManager = sceneManager;
			this.scenePowerUp = scenePowerUp;
			this.listID = listId;
			isDeck = false;
		}

		public void SetDeckButton(Unit sceneManager, UnitScenePowerUp scenePowerUp, int listId, Sprite sprite)
		{
			this.sceneManager = sceneManager;
			this.scenePowerUp = scenePowerUp;
			this.listID = listId;
			isDeck = true;
			var icon = transform.FindChild("UnitIcon");
			if (icon != null)
				icon.GetComponent<Image>().sprite = sprite != null ? sprite : sceneManager.noIcon;
		}

		public void OnClick()
		{
			if (isDeck)
				scenePowerUp.UnitDeckSelect(gameObject);
			else
				scenePowerUp.UnitListSelect(gameObject, listID);
		}
	}

	// ユニット一覧のスクロール
	public class UnitListScrollRect : ScrollRect
	{
	}

	/// <summary>
	/// ユニット画面のチュートリアルのシナリオ。チーム保存のあとの会話へ進める
	/// </summary>
	public class UnitStartAction : MonoBehaviour
	{
		public void CallbackSenario100000302()
		{
			Debug.Log("[tutorial] scenario 100000302");
			// Requires a Unit on the same object with classTutorialProcess assigned.
			gameObject.GetComponent<Unit>().classTutorialProcess.GotoNextProcessCallback();
		}
	}
}
