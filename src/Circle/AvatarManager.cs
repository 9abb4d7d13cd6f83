/*
 * Builds avatars as empty GameObjects carrying a SpriteRenderer, an Animator and an
 * AvatarController. The controller holds the chosen parts or parameter set, and each object is
 * parented under the given object. Loading ends one frame later through a coroutine. Sorting, tint
 * and animation calls reach the avatar through the AvatarController or Animator found on that
 * object.
 */
using System;
using System.Linq;
using UnityEngine;
using Circle.Data;

namespace Circle
{
	/// <summary>
	/// アバターを組み立てるマネージャー。GameManager と同じオブジェクトに付く
	/// パーツの絵はアートなので、アバターはパーツの組み合わせを持つ AvatarController 付きの空のオブジェクトになる
	/// </summary>
	public class AvatarManager : MonoBehaviour
	{
		public GameObject CreateAvatar(GameObject parent, AvatarParts parts, bool isUI)
		{
			// The two CreateAvatar overloads differ only in which controller field they fill; the
			// other field keeps its default.
			var avatar = NewAvatar(parent, "Avatar");
			avatar.GetComponent<AvatarController>().parts = parts;
			return avatar;
		}

		public GameObject CreateAvatar(GameObject parent, AvatarParamInfo info, bool isUI)
		{
			var avatar = NewAvatar(parent, "Avatar");
			avatar.GetComponent<AvatarController>().paramInfo = info;
			return avatar;
		}

		public GameObject CreateAvatarMascot(GameObject parent, int mascotId, bool isUI)
		{
			// Mascots get the same components but no parts; only the name tells them apart, e.g.
			// "Mascot3" for id 3.
			return NewAvatar(parent, "Mascot" + mascotId);
		}

		static GameObject NewAvatar(GameObject parent, string name)
		{
			var avatar = new GameObject(name, typeof(SpriteRenderer), typeof(Animator), typeof(AvatarController));
			// Passing false makes the new object keep its local position, rotation and scale
			// relative to the parent instead of holding its world placement.
			avatar.transform.SetParent(parent.transform, false);
			return avatar;
		}

		/// <summary>パーツのアセット ID (顔、目鼻口、髪と各衣装)</summary>
		public int[] GetAvatarPartsAssetIds(AvatarParts parts)
		{
			// Distinct drops repeated ids so a shared asset is listed once; e.g. {1,2,3,3,5,5,5,7}
			// yields the five ids 1, 2, 3, 5 and 7.
			return new[] { parts.faceType, parts.faceParts, parts.hairType, parts.headStyle, parts.innerStyle,
				parts.outerStyle, parts.bottomsStyle, parts.shoesStyle }.Distinct().ToArray();
		}

		/// <summary>パーツの絵を読み込み終えたら onEnd を呼ぶ。絵は空のプレースホルダーなので次のフレームで終わる</summary>
		public void LoadAvatarMaterial(int[] assetIds, Action onEnd)
		{
			// onEnd always runs on the frame after this call, never during it, so callers must not
			// read loaded state straight after calling.
			StartCoroutine(LoadAvatarMaterialMain(onEnd));
		}

		System.Collections.IEnumerator LoadAvatarMaterialMain(Action onEnd)
		{
			yield return null;
			onEnd();
		}

		public void SetSortingLayer(GameObject avatar, string layerName, int order)
		{
			avatar.GetComponent<AvatarController>().SetSortingLayer(avatar, layerName, order);
		}

		public void SetFaceAnimation(GameObject avatar, string face)
		{
			// Face states play on Animator layer 1 while SetBodyAnimation uses layer 0, so a face
			// and a body state can run together.
			avatar.GetComponent<Animator>().Play(face, 1);
		}
	}

	/// <summary>
	/// 一体のアバター: パーツの組み合わせ、描画順、体のアニメーション
	/// </summary>
	public class AvatarController : MonoBehaviour
	{
		public AvatarParts parts;
		public AvatarParamInfo paramInfo;

		public void SetSortingLayer(GameObject avatar, string layerName, int order)
		{
			// Passing true also reaches inactive children and the object itself, so renderers
			// switched off now keep the layer when re-enabled.
			foreach (var renderer in avatar.GetComponentsInChildren<SpriteRenderer>(true)) {
				renderer.sortingLayerName = layerName;
				renderer.sortingOrder = order;
			}
		}

		public void SetBodyAnimation(string state)
		{
			GetComponent<Animator>().Play(state, 0);
		}
	
		// 瞳の色
		Color pupilColor = Color.white;

		public void SetPupilColor(Color color)
		{
			pupilColor = color;
		}

		public Color GetPupilColor()
		{
			return pupilColor;
		}

		/// <summary>アバターの絵全体をその色で染める (奥のアバターを暗くする)</summary>
		public void SetAvatarColorPupil(GameObject avatar, Color32 color)
		{
			// Every SpriteRenderer in the hierarchy, inactive ones included, gets the same tint,
			// not only the pupils; the Color32 converts implicitly to Color on assignment.
			foreach (var renderer in avatar.GetComponentsInChildren<SpriteRenderer>(true)) {
				renderer.color = color;
			}
		}
	}
}
