/*
 * Boss HP gauge with two stacked bars. mask1 tracks HP, which drops at once in AddDamage, and
 * mask2 tracks HP2, which lags until Apply animates it down to HP with star effects. Both masks
 * are resized every frame from a non-linear width curve, and image2 alternates between two colours
 * each frame. Finalize tweens both values to a given HP and makes later AddDamage calls do
 * nothing, and Skip hides every effect under effectRoot.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Circle
{
	public class GachaBattleBossGauge : MonoBehaviour
	{
		[SerializeField]
		RectTransform frame;

		[SerializeField]
		RectTransform mask1;
		[SerializeField]
		Image image1;

		[SerializeField]
		RectTransform mask2;
		[SerializeField]
		Image image2;

		[SerializeField]
		Transform effectRoot;

		[SerializeField]
		GameObject overlayPrefab;
		[SerializeField]
		GameObject chargePrefab;
		[SerializeField]
		GameObject starPrefab;

		[SerializeField]
		GameObject lastPrefab;
		[SerializeField]
		GameObject lastStarPrefab;

		Color[] blinkColors = new Color[2];
		public float HP { get; private set; }
		float HP2 { get; set; }
		public float MaxHP { get; private set; }
		int expectedDamage = 0;
		GameObject overlayEffect = null;
		GameObject chargeEffect = null;
		int blinkColorIndex;

		bool finalized;


		static Color32[] hpGaugeColor1 = new Color32[] {
			new Color32(255, 255, 255 ,255),
			new Color32(255, 77, 42 ,255),
			new Color32(109, 123, 255 ,255),
			new Color32(94, 240, 117 ,255),
			new Color32(255, 240, 125 ,255),
			new Color32(196, 90, 243 ,255),
		};

		static Color32[] hpGaugeColor2 = new Color32[] {
			new Color32(255, 255, 255 ,255),
			new Color32(129, 210, 120 ,255),
			new Color32(255, 96, 9 ,255),
			new Color32(255, 122, 147 ,255),
			new Color32(175, 115, 200 ,255),
			new Color32(213, 218, 76 ,255),
		};

		void Awake()
		{
			
		}

		public void Setup(int unitID, int hp, int maxHP)
		{
			HP = hp;
			HP2 = hp;
			MaxHP = maxHP;

			finalized = false;

			image1.color = hpGaugeColor1[4];
			image2.color = hpGaugeColor1[1];
			blinkColors[0] = image1.color;
			blinkColors[1] = image2.color;

			blinkColorIndex = 0;

			// Resizes the masks at once so the gauge matches the new HP before the next frame.
			Update();
		}

		public void Show()
		{
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		public void SetExpectedDamage(int damage)
		{
			expectedDamage = damage;
		}

		public void AddDamage(int damage)
		{
			if (!finalized)
			{
				HP -= damage;
				HP = Mathf.Max(HP, 0.0f);
				// The charge effect sits midway between the new HP and the lagging HP2.
				CreateChargeEffect((HP + HP2) / 2);
			}
		}

		public IEnumerator Apply()
		{
			// A zero-length fade forces image2 to full alpha and waits for it.
			yield return image2.DOFade(1.0f, 0.0f).WaitForCompletion();
			SoundManager.Instance.Play("se_overlap_1");
			CreateLastEffect((HP + HP2) / 2);
			DestroyChargeEffect();

			float x1 = CalcGaugeWidth(HP);
			float x2 = CalcGaugeWidth(HP2);
			float w = x2 - x1;
			// ratio is the damaged part's share of the full gauge width. The duration is ratio*100
			// clamped to 0.5..1.5 s, and n = max(int(50*ratio), 1) star bursts are spread over it.
			// A ratio of 0.1 gives 1.5 s and 5 bursts 0.3 s apart, and a ratio of 0.005 gives 0.5
			// s and 1 burst.
			float ratio = w / CalcGaugeWidth(MaxHP);
			float duration = Mathf.Clamp(ratio * 100.0f, 0.5f, 1.5f);
			DOTween.To(() => HP2, (x) => { HP2 = x; }, HP, duration);
			
			int n = Math.Max((int)(50.0f * ratio), 1);
			float subDuration = duration / n;

			for (int i = 0; i < n; ++i)
			{
				CreateStartEffect(HP2);
				yield return new WaitForSeconds(subDuration);
			}
			CreateStartEffect(HP2);

			DestroyOverlayEffect();
			CreateLastStarEffect(HP);
			Blink1();

			// Snapped so HP2 equals HP even if the tween has not quite finished.
			HP2 = HP;
			expectedDamage = 0;

			yield return new WaitForEndOfFrame();
			yield return image2.DOFade(1.0f, 0.0f).WaitForCompletion();
		}

		public void Finalize(int hp)
		{
			// From here AddDamage is ignored, and both bars tween to hp over 0.5 s.
			finalized = true;

			float duration = 0.5f;
			DOTween.To(() => HP, (x) => { HP = x; }, hp, duration);
			DOTween.To(() => HP2, (x) => { HP2 = x; }, hp, duration);
		}

		void Update()
		{
			Update(mask1, HP);
			Update(mask2, HP2);
			
			// Runs every frame, so image2 alternates between its two stored colours on each frame.
			Blink2();
		}

		void Update(RectTransform mask, float hp)
		{
			float width = CalcGaugeWidth(hp);
			float height = frame.sizeDelta.y;
			mask.sizeDelta = new Vector2(width, height);
		}

		void Blink1()
		{
			const float Duration = 0.1f;
			// Four 0.1 s yoyo loops take the bar to white and back twice.
			image1.DOColor(Color.white, Duration)
				.SetLoops(4, LoopType.Yoyo);
		}

		void Blink2()
		{
			image2.color = blinkColors[blinkColorIndex];
			blinkColorIndex = (blinkColorIndex == 0) ? 1 : 0;
		}

		float CalcGaugeWidth(float hp)
		{
			const float BorderWidth = 10.0f;
			const float PartWidthRatio = 8.0f / 9.0f;
			const float PartWidthOffsetRatio = 1.0f / 9.0f;
			const float EdgeWidth = 5.0f;
			float width = frame.sizeDelta.x - BorderWidth;

			// The width is tr = (1 - sqrt(1 - r))*8/9 + sqrt(r)/9 of the inner width, plus a 5
			// unit edge. r = 0 gives 5 and r = 1 gives the full inner width plus 5. r = 0.5 gives
			// a tr of about 0.339, so a frame 410 wide (400 inner) yields about 140.6.
			float r = hp / MaxHP;
			float pr = 1 - Mathf.Sqrt(1 - r);
			float qr = Mathf.Sqrt(r);
			float tr = pr * PartWidthRatio + qr * PartWidthOffsetRatio;
			float t = width * tr;
			t = Mathf.Clamp(t, 0, width);
			t += EdgeWidth;

			return t;
		} 

		void UpdateOverlayEffect()
		{
			float a = HP2 - HP;
			float ratio = (expectedDamage <= 0) ? 1.0f : a / expectedDamage;
			Color32 c1 = new Color32(0x60, 0x62, 0x52, 0xff);
			Color32 c2 = new Color32(0xf1, 0xff, 0x87, 0xff);
			byte r = (byte)Math.Min(255, (int)(ratio * (c2.r - c1.r) + c1.r));
			byte g = (byte)Math.Min(255, (int)(ratio * (c2.g - c1.g) + c1.g));
			byte b = (byte)Math.Min(255, (int)(ratio * (c2.b - c1.b) + c1.b));
			ParticleSystem p = overlayEffect.GetComponent<ParticleSystem>();
			p.startColor = new Color32(r, g, b, 255);
		}

		void CreateOverlayEffect()
		{
			if (overlayEffect == null)
			{
				float x = frame.sizeDelta.x / 2;
				overlayEffect = CreateEffect(overlayPrefab, new Vector2(x, 0.0f));
			}
		}

		void DestroyOverlayEffect()
		{
			if (overlayEffect != null)
			{
				Destroy(overlayEffect);
				overlayEffect = null;
			}
		}

		void CreateStartEffect(float hpPos)
		{
			CreateEffect(starPrefab, hpPos);
		}

		void CreateChargeEffect(float hpPos)
		{
			if (chargeEffect == null)
			{
				// Only one charge effect exists at a time, and later calls just move it.
				chargeEffect = CreateEffect(chargePrefab, hpPos);
			}
			float x = CalcGaugeWidth(hpPos);
			chargeEffect.transform.localPosition = new Vector2(x, 0);
		}

		void DestroyChargeEffect()
		{
			if (chargeEffect != null)
			{
				Destroy(chargeEffect);
				chargeEffect = null;
			}
		}

		void CreateLastEffect(float hpPos)
		{
			CreateEffect(lastPrefab, hpPos);
		}

		void CreateLastStarEffect(float hpPos)
		{
			CreateEffect(lastStarPrefab, hpPos);
		}

		GameObject CreateEffect(GameObject prefab, float hpPos)
		{
			float x = CalcGaugeWidth(hpPos);
			return CreateEffect(prefab, new Vector2(x, 0));
		}

		GameObject CreateEffect(GameObject prefab, Vector2 offset)
		{
			var effect = Instantiate(prefab);
			// Parented without keeping its world position, so offset is in effectRoot's local
			// space.
			effect.transform.SetParent(effectRoot.transform, false);
			effect.transform.localPosition = offset;
			return effect;
		}

		public void Skip()
		{
			effectRoot.gameObject.SetActive(false);
		}
	}
}
