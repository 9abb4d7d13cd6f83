/*
 * Drives the avatar screen: on Start it asks the server for avatar data and, in the reply, copies
 * the body and five sets from GameData into avatarParam, then initializes the top scene. Set slots
 * hold list IDs (orderNo) of owned items; GetUnitListParam finds them among style items then
 * accessory items, GetUnitBaseId turns them into item IDs, and GetSetPartsListId passes those to
 * the parts master. avatarParam starts as five nulls, so SetAvatar must run before MaterialIds,
 * CheckSetAvatar or the lookups that read it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Circle.Data;

namespace Circle
{
	/// <summary>アバター画面の各シーン (objAvatarScene の添字)</summary>
	public enum eAvatarScene
	{
		/// <summary>
		/// Values double as indexes into objAvatarScene; Start reads the Top entry.
		/// </summary>
		Top = 0,
		Custom = 1,
	}

	/// <summary>
	/// アバター画面のルート: ボタン、5 つのセット (avatarParam) と表示中のセット・タブ、所持パーツの一覧
	/// MaterialId は所持パーツのリスト ID (orderNo)。0 は装備なし、負の値はセットパーツで埋まっている部位
	/// </summary>
	public class Avatar : MonoBehaviour
	{
		public int deckIndex;
		public int equipDeckIndex;
		public int styleTabType;
		public int partsTabType;

		public GameObject objButtonCustom;
		public GameObject objButtonPartsList;
		public GameObject objButtonTrade;
		public GameObject objButtonBack;
		public GameObject objButtonSort;
		public GameObject objAvatarTopArea;
		public GameObject objAvatarScreenShotArea;
		public GameObject objResyclePoint;
		public GameObject objPrizm;
		public GameObject objFlickPoint;
		public GameObject objCanvas;
		public GameObject[] objAvatarScene;

		public Sprite[] spriteReturnImage;
		public Sprite[] spritePartsTab;
		public Sprite noIconTop;

		public Vector2 flickStartPos;
		public Vector2 flickEndPos;

		/// <summary>
		/// Its length of five drives SetAvatar's loop, so the GameData style and accessory set
		/// arrays need at least five entries.
		/// </summary>
		public AvatarParamInfo[] avatarParam = new AvatarParamInfo[5];
		public MainGame.TutorialProcessManager classTutorialProcess;

		// タブ名 [スタイル(0:服 1:アクセ), 部位]
		public static string[,] PartsTabName = new string[2, 5] {
			{ "頭", "インナー", "アウター", "ボトムス", "くつ" },
			{ "頭アクセ", "顔アクセ", "体アクセ", "手アクセ", "背中アクセ" },
		};

		// 所持パーツとセットをサーバーから取り直してから表示する
		void Start()
		{
			// The reply argument is not read; the callback only rebuilds the sets and initializes
			// the top scene.
			Common.SCWeb.NetworkSCWebManager.Instance.AvatarGet(req => {
				SetAvatar();
				objAvatarScene[(int)eAvatarScene.Top].GetComponent<AvatarSceneTop>().Init();
			});
		}

		/// <summary>所持パーツ一覧の 1 件</summary>
		public class AvatarUnitListParam
		{
			public int ListID;
			public int ItemID;
		}

		// ボタン
		public void AllButtonActive()
		{
			// Only four buttons are re-enabled; the sort button is left as it is.
			foreach (var button in new[] { objButtonCustom, objButtonPartsList, objButtonTrade, objButtonBack }) {
				button.SetActive(true);
			}
		}

		/// <summary>見た目だけ: flag が false ならグレー。押せるのは SetButtonEnableOnly の後</summary>
		public void SetButtonGrayOnly(GameObject obj, bool flag)
		{
			obj.GetComponent<Image>().color = flag ? Color.white : Color.gray;
			obj.GetComponent<Button>().interactable = false;
		}

		public void SetButtonEnableOnly(GameObject obj, bool flag)
		{
			obj.GetComponent<Button>().interactable = flag;
			Debug.Log("[avatar] " + obj.name + (flag ? " enabled" : " disabled"));
		}

		public void SetAvatarViewEnable(bool flag)
		{
			objCanvas.SetActive(flag);
		}

		// 回収ポイントは GameData にまだ持つ値がない
		public void SetRecyclePoint() { }

		public void SetPrizmCount()
		{
			objPrizm.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = GameManager.Instance.GameData.realMoneyValue.ToString();
		}

		/// <summary>持っていないパーツを指すセットの部位は装備なしにする</summary>
		public void CheckSetAvatar()
		{
			foreach (var param in avatarParam) {
				foreach (var field in typeof(AvatarParamInfo).GetFields()) {
					// Reflection visits every public field whose name ends in MaterialId; only
					// positive IDs are checked, so 0 and negative values stay. Example:
					// HeadMaterialId 12 with no item of orderNo 12 becomes 0.
					if (field.Name.EndsWith("MaterialId") && (int)field.GetValue(param) > 0 && GetUnitListParam((int)field.GetValue(param)) == null) {
						field.SetValue(param, 0);
					}
				}
			}
		}

		public void SetPanelPreview() { }

		public void SetNewFlagOff()
		{
			foreach (var item in Items()) {
				item.newFlg = 0;
			}
		}

		/// <summary>GameData のアバター (体と 5 つのセット) を avatarParam に写す</summary>
		public void SetAvatar()
		{
			var data = GameManager.Instance.GameData.avatarData;
			for (int i = 0; i < avatarParam.Length; i++) {
				// A missing set entry is replaced by a fresh default object so the reads below
				// still work.
				var style = data.avatarDeckStyle[i] ?? new AvatarDeckStyle();
				var acce = data.avatarDeckAccessory[i] ?? new AvatarDeckAccessory();
				avatarParam[i] = new AvatarParamInfo {
					GenderId = data.gender, HeadBaseType = data.faceType, HairBaseType = data.hairType, EyeBaseType = data.faceParts,
					PupilBaseType = data.faceParts, PupilColorType = data.eyeColor, BodyColorType = data.skinColor, HairColorType = data.hairColor,
					HeadMaterialId = style.head, InnerMaterialId = style.inner, OuterMaterialId = style.outer, BottomMaterialId = style.bottoms, FootMaterialId = style.shoes,
					HeadAcceMaterialId = acce.head, FaceAcceMaterialId = acce.face, BodyAcceMaterialId = acce.body, HandAcceMaterialId = acce.hand, BackAcceMaterialId = acce.back,
				};
			}
		}

		public void ResetUnitSelectPos() { }

		public void SetUnitList() { }

		IEnumerable<AvatarItem> Items()
		{
			var data = GameManager.Instance.GameData.avatarData;
			// Style items come first, so GetUnitListParam returns a style item when both lists
			// share an orderNo.
			foreach (var item in data.styleItem) yield return item;
			foreach (var item in data.accessoryItem) yield return item;
		}

		int[] MaterialIds(int deck)
		{
			var p = avatarParam[deck];
			// Slots 0 to 4 are clothing (head to shoes) and 5 to 9 accessories, the same order as
			// PartsTabName's rows; callers index this as unitBaseId minus one.
			return new[] { p.HeadMaterialId, p.InnerMaterialId, p.OuterMaterialId, p.BottomMaterialId, p.FootMaterialId,
				p.HeadAcceMaterialId, p.FaceAcceMaterialId, p.BodyAcceMaterialId, p.HandAcceMaterialId, p.BackAcceMaterialId };
		}

		/// <summary>セット deck で部位 unitBaseId (1..10) を覆うセットパーツのリスト ID。なければ 0</summary>
		public int GetSetPartsListId(int deck, int unitBaseId)
		{
			// Slots are tried in that order and the first whose master entry lists unitBaseId in
			// SetPartsIds wins; an unowned or empty slot resolves to item ID 0.
			foreach (int listId in MaterialIds(deck)) {
				var parts = GameManager.Instance.AvatarPartsMaster.GetAvatarParts(GetUnitBaseId(listId));
				if (parts != null && System.Array.IndexOf(parts.SetPartsIds, unitBaseId) >= 0) {
					return listId;
				}
			}
			return 0;
		}

		public AvatarUnitListParam GetUnitListParam(int listId)
		{
			foreach (var item in Items()) {
				// The guard means 0 and negative list IDs never match; each hit returns a new
				// object.
				if (listId > 0 && item.orderNo == listId) {
					return new AvatarUnitListParam { ListID = item.orderNo, ItemID = item.itemId };
				}
			}
			return null;
		}

		public AvatarUnitListParam GetUnitListParamPartsTypeId(int deck, int pos, int unitBaseId)
		{
			// pos is not used; unitBaseId must be 1 to 10, e.g. 6 picks HeadAcceMaterialId.
			return GetUnitListParam(MaterialIds(deck)[unitBaseId - 1]);
		}

		// 進化ポイントは GameData にまだ持つ値がない
		public string GetEvolutionPoint()
		{
			return string.Empty;
		}

		/// <summary>リスト ID のパーツ ID。持っていなければ 0</summary>
		public int GetUnitBaseId(int listId)
		{
			var param = GetUnitListParam(listId);
			// Returns 0 for list ID 0, negative IDs and items not owned.
			return (null != param) ? param.ItemID : 0;
		}
	}
}
