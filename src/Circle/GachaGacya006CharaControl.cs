/*
 * Shows one drawn unit. Setup looks the unit up in the unit master, fills in its name and rarity
 * icon, starts loading its image asynchronously and activates only the renderer matching its size.
 * StartAction stores a finish callback and a whiteout callback, hides the icons and the name,
 * restarts the Animator and fires the given trigger. The public On... methods then forward to
 * those stored callbacks, and OnNewIconAppear reveals the new icon with a sound.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using Rect = UnityEngine.Rect;

namespace Circle
{
	public class GachaGacya006CharaControl : MonoBehaviour
	{
		public Sprite[] raritySprites = new Sprite[6];
		public SpriteRenderer charaL;
		public SpriteRenderer charaM;
		public SpriteRenderer charaX;
		public SpriteRenderer iconRare;
		public SpriteRenderer iconNew;
		public TextMeshProUGUI charaNameText;

		Animator cachedAnimator;
		public Animator Animator
		{
			get
			{
				if (cachedAnimator == null)
				{
					cachedAnimator = GetComponent<Animator>();
				}
				return cachedAnimator;
			}
		}

		Action actionFinished;
		Action actionWhiteout;
		/// <summary>
		/// Makes the new-icon sound and icon happen once per StartAction, even if OnNewIconAppear
		/// is called repeatedly. StartAction resets it.
		/// </summary>
		bool isNewIconAppeared;

		public void ShowPanel()
		{
			this.gameObject.SetActive(true);
		}

		public void HidePanel()
		{
			this.gameObject.SetActive(false);
		}

		public void Setup(Data.UnitDetail detail)
		{
			var master = GameManager.Instance.UnitMaster.GetUnit(detail.mstUnitId);
			SetCharaName(master.Name);
			SetIconRare(master.Rarity);
			SetImage(master.Size, detail.mstUnitId);
			// The matching renderer is activated but starts fully transparent (Color.clear), and
			// the switch below deactivates the other two sizes. A size other than M, L or X leaves
			// every renderer as it was.
			ShowCharaSprite(master.Size);
			switch (master.Size)
			{
				case Data.UnitMaster.UnitSize.M:
					this.HideCharaSprite(Data.UnitMaster.UnitSize.L);
					this.HideCharaSprite(Data.UnitMaster.UnitSize.X);
					break;
				case Data.UnitMaster.UnitSize.L:
					this.HideCharaSprite(Data.UnitMaster.UnitSize.M);
					this.HideCharaSprite(Data.UnitMaster.UnitSize.X);
					break;
				case Data.UnitMaster.UnitSize.X:
					this.HideCharaSprite(Data.UnitMaster.UnitSize.M);
					this.HideCharaSprite(Data.UnitMaster.UnitSize.L);
					break;
			}
		}

		public void OnAnimationCompleted()
		{
			DoActionFinished();
		}

		public void OnBrightWhiteoutTiming()
		{
			DoActionWhiteout();
		}

		public void OnNewIconAppear()
		{
			if (!this.isNewIconAppeared)
			{
				this.isNewIconAppeared = true;
				SoundManager.Instance.Play("se_new");
				this.iconNew.gameObject.SetActive(true);
			}
		}

		public void StartAction(Action onFinished, Action onWhiteout, int animHash)
		{
			actionFinished = onFinished;
			actionWhiteout = onWhiteout;
			this.isNewIconAppeared = false;
			iconRare.gameObject.SetActive(false);
			iconNew.gameObject.SetActive(false);
			charaNameText.gameObject.SetActive(false);
			// Deactivating and then reactivating the Animator's GameObject resets the Animator to
			// its default state. As a result, the trigger plays from the start even if a previous
			// action was still running.
			Animator.gameObject.SetActive(false);
			Animator.gameObject.SetActive(true);
			this.Animator.SetTrigger(animHash);
		}

		void DoActionFinished()
		{
			if (actionFinished != null)
			{
				// Each callback runs at most once per StartAction, because it is cleared when it
				// is invoked.
				var action = actionFinished;
				// The callback is cleared before it runs, so a StartAction called from inside the
				// callback keeps the callback it newly stored.
				actionFinished = null;
				action();
			}
		}

		void DoActionWhiteout()
		{
			if (actionWhiteout != null)
			{
				actionWhiteout();
				actionWhiteout = null;
			}
		}

		void SetImage(Data.UnitMaster.UnitSize unitSize, int mstUnitId)
		{
			SpriteRenderer targetRenderer = null;
			switch (unitSize)
			{
				case Data.UnitMaster.UnitSize.M: targetRenderer = this.charaM; break;
				case Data.UnitMaster.UnitSize.L: targetRenderer = this.charaL; break;
				case Data.UnitMaster.UnitSize.X: targetRenderer = this.charaX; break;
			}
			if (targetRenderer != null)
			{
				// The sprite is cleared first so the previous unit's image does not show while the
				// load is pending. The callback fills it in whenever the load finishes.
				targetRenderer.sprite = null;
				GameManager.Instance.UnitImageMaster.StartGetImageAsync(mstUnitId, (sprite) =>
				{
					targetRenderer.sprite = sprite;
				});
			}
		}

		void ShowCharaSprite(Data.UnitMaster.UnitSize unitSize)
		{
			SpriteRenderer targetRenderer = null;
			switch (unitSize)
			{
				case Data.UnitMaster.UnitSize.M: targetRenderer = this.charaM; break;
				case Data.UnitMaster.UnitSize.L: targetRenderer = this.charaL; break;
				case Data.UnitMaster.UnitSize.X: targetRenderer = this.charaX; break;
			}
			if (targetRenderer != null)
			{
				targetRenderer.color = Color.clear;
				targetRenderer.gameObject.SetActive(true);
			}
		}

		void HideCharaSprite(Data.UnitMaster.UnitSize unitSize)
		{
			SpriteRenderer targetRenderer = null;
			switch (unitSize)
			{
				case Data.UnitMaster.UnitSize.M: targetRenderer = this.charaM; break;
				case Data.UnitMaster.UnitSize.L: targetRenderer = this.charaL; break;
				case Data.UnitMaster.UnitSize.X: targetRenderer = this.charaX; break;
			}
			if (targetRenderer != null)
			{
				targetRenderer.gameObject.SetActive(false);
			}
		}

		void SetCharaName(string unitName)
		{
			if (this.charaNameText != null)
			{
				this.charaNameText.text = unitName;
			}
			else
			{
				Debug.LogWarning("not set");
			}
		}

		void SetIconRare(Data.UnitMaster.Rarity rarity)
		{
			if (this.iconRare != null)
			{
				// GetRarityIndex's result selects one of the six raritySprites slots, so it must
				// stay below 6.
				var index = (int)GachaShowAnimation.GetRarityIndex(rarity);
				this.iconRare.sprite = this.raritySprites[index];
			}
			else
			{
				Debug.LogWarning("not set");
			}
		}
	}
}
