/*
 * Runs the town scene and its helper behaviours. Town's Start sets the season from the saved town
 * phase, loads the town asset bundle in a coroutine, and once it has loaded swaps the scene
 * objects. It then runs the move-tutorial check and, only after that, the area-demo check. Avatars
 * open their detail view through the Town on their hierarchy root. StartDemoController hands
 * control back through a one-shot callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using Circle.Data;

namespace Circle
{
	/// <summary>
	/// 街のルート。入ると季節の絵に替え、移動のチュートリアル、はじめてのエリアのデモの順に確かめる
	/// バナーは横スクロールで、bannerIndex のバナーに寄せる
	/// </summary>
	public class Town : MonoBehaviour
	{
		public int bannerIndex;
		public ScrollRect bannerScrollRect;
		public GameObject objDemo;
		public GameObject objMoveDemo;
		public TownAvatarDetail townAvatarDetail;
		public GameObject objPartsNameParent;

		private bool moveDemoFlag = false;

		void Start()
		{
			var change = GetComponent<TownChangeObject>();
			change.SetSeasonName(GameManager.Instance.GameData.townPhase);
			// The object swap and both checks run inside the bundle's completion callback, so they
			// wait until the bundle has loaded.
			StartCoroutine(change.LoadTownAssetBundle(() => {
				change.ChangeObject();
				GetComponent<TownCheckStartMoveDemo>().CheckMoveDemo(() => GetComponent<TownCheckStartDemo>().CheckDemo(null));
			}));
		}

		public bool GetMoveDemoFlag() { return moveDemoFlag; }

		public void SetMoveDemoFlag(bool flag) { moveDemoFlag = flag; }

		/// <summary>バナーの行き先を開く (種類、ID、URL)</summary>
		public void ButtonBanner(int sceneType, int id, string url)
		{
			SoundManager.Instance.Play("se_ok_03");
			Debug.Log("[town] banner " + sceneType + " " + id + " " + url);
			// sceneType and id are only logged. Only a non-empty url leads anywhere, and it is
			// opened with Application.OpenURL.
			if (!string.IsNullOrEmpty(url)) {
				Application.OpenURL(url);
			}
		}

		public void SetBannerMove()
		{
			int count = bannerScrollRect.content.childCount;
			// Spreads the banners evenly over 0 to 1. With 5 banners and bannerIndex 2, the
			// position is 2 / 4 = 0.5. With 0 or 1 banners it stays 0, which avoids dividing by
			// zero.
			float position = (count > 1) ? (float)bannerIndex / (count - 1) : 0f;
			bannerScrollRect.horizontalNormalizedPosition = position;
			Debug.Log("[town] banner " + bannerIndex);
		}
	}

	/// <summary>街を歩くアバター 1 人: 吹き出し、立ち止まる時間、詳細を開く</summary>
	public class TownAvatarAction : MonoBehaviour
	{
		public TownAvatarData townData = new TownAvatarData();
		public int friendType;
		public GameObject objAvatar;
		public GameObject objComment;
		public float timer;

		void Update()
		{
			// Counts down by frame time and stops once it reaches or passes zero, so it can end
			// slightly negative.
			if (timer > 0f) {
				timer -= Time.deltaTime;
			}
		}

		/// <summary>立ち止まる秒数</summary>
		public void SetTimer(int time) { timer = time; }

		public GameObject GetAvatar() { return objAvatar; }

		public void SetComment()
		{
			objComment.SetActive(true);
			objComment.GetComponentInChildren<TextMeshProUGUI>().text = townData.userName;
		}

		public void ButtonOpenInfomation()
		{
			// Needs a Town component on the root of this avatar's hierarchy, which supplies the
			// detail view and the parts-name parent.
			var town = transform.root.GetComponent<Town>();
			town.townAvatarDetail.OpenTownAvatarDetail(objAvatar, town.objPartsNameParent, townData, friendType);
		}
	}

	/// <summary>街の横スクロール。押すとスクロールを止める</summary>
	public class TownScrollRect : ScrollRect, IPointerDownHandler
	{
		public void OnPointerDown(PointerEventData eventData) { }
	}

	/// <summary>街の中の自分の移動</summary>
	public class TownPlayerMove : MonoBehaviour
	{
		public static bool IsMultipleTouch() { return Input.touchCount > 1; }
	}

	/// <summary>エリアのはじめのデモの準備。見たデモはセーブデータに残す</summary>
	public class TownStartAction : MonoBehaviour
	{
		public int demoScenarioId;

		public void SetDemoSenario(int areaIndex, int startScenarioId)
		{
			demoScenarioId = startScenarioId;
			// Marks the area's demo as seen in save data as soon as it is set up. areaIndex must
			// fall within IsAreaDemoFlag.
			UserDataLoader.SaveData.IsAreaDemoFlag[areaIndex] = true;
		}
	}

	/// <summary>エリアのはじめのデモ。終わり (OnCompleted、演出の最後のイベント) で呼び出し元に戻る</summary>
	public class StartDemoController : MonoBehaviour
	{
		public GameObject titleText;
		private Action onCompleted;

		public void StartDemo(string title, Action callback)
		{
			onCompleted = callback;
			gameObject.SetActive(true);
			titleText.GetComponent<TextMeshProUGUI>().text = title;
		}

		public void OnCompleted()
		{
			gameObject.SetActive(false);
			if (onCompleted != null) {
				// The callback is cleared before it runs. A second OnCompleted then does nothing,
				// and a callback that starts another demo keeps its new callback.
				var callback = onCompleted;
				onCompleted = null;
				callback();
			}
		}
	}
}
