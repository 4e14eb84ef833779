/*
 * Draws one upgrade icon in the capital panel and keeps it in step with purchases. SetUp stores
 * the structure and the upgrade, then sets the greyscale materials, price slots, checkmark and
 * position. Subscriptions keep it current: every unlock refreshes the price and materials, and an
 * unlock of this slot's own upgrade reruns SetUp and plays the effect. Every preview request
 * toggles the highlight, so only the requested upgrade is lit. Clicking the slot publishes a
 * preview request for its upgrade.
 */
using System.Linq;
using UniRx;
using Rendania.Model.Meta;
using Rendania.View.HUD;
using Rendania.Services;
using Rendania.Model;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI
{
	public class CapitalUpgradeSlot : WorldMB
	{
		[SerializeField]
		private RectTransform rect;
		[SerializeField]
		private Image icon;
		[SerializeField]
		private Image frame;
		[SerializeField]
		private Button button;
		[SerializeField]
		private GameObject checkmark;
		[SerializeField]
		private GameObject priceParent;
		[SerializeField]
		private ParticleSystem unlockEffect;
		[SerializeField]
		private UIHighlight highlight;
		[SerializeField]
		private System.Collections.Generic.List<MetaCurrencySlot> priceSlots;

		private CapitalStructureModel structure;
		public CapitalUpgradeModel Model { get; private set; }


		private void Start()
		{
			StartButtons();
			PrepareForEvents();
		}

		private void StartButtons()
		{
			button.OnClickAsObservable().Subscribe(_ => OnClick()).AddTo(this);
		}

		private void PrepareForEvents()
		{
			// A reference comparison, so only the slot showing the unlocked upgrade reruns SetUp
			// and plays the effect.
			WorldBlackboardService.CapitalUpgradeUnlocked
				.WhenActive(this)
				.Where(up => up == Model)
				.Subscribe(_ => ShowUnlocked())
				.AddTo(this);
			
			WorldBlackboardService.CapitalUpgradeUnlocked.WhenActive(this)
				.Subscribe(_ => Refresh())
				.AddTo(this);
			
			WorldBlackboardService.CapitalUpgradPreviewRequested
				.WhenActive(this)
				.Subscribe(SetUpHighlight)
				.AddTo(this);
		}

		public void SetUp(CapitalStructureModel structure, CapitalUpgradeModel model, Vector2 anchoredPos)
		{
			this.structure = structure;
			this.Model = model;
			SetUpIcon();
			SetUpPrice();
			SetUpCheckmark();
			SetUpPosition(anchoredPos);
			SetActive(true);
		}

		private void SetUpPosition(Vector2 anchoredPos)
		{
			rect.anchoredPosition = anchoredPos;
		}

		private void SetUpIcon()
		{
			icon.sprite = Model.icon;
			// The icon is greyed while the upgrade is locked, and the frame is greyed separately
			// while CapitalService reports it as not reached. A reached but locked upgrade
			// therefore shows a coloured frame around a grey icon.
			icon.material = IsUnlocked() ? null : MB.Prefabs.UIGreyscaleMaterial;
			frame.material = WorldMB.CapitalService.IsReached(structure, Model) ? null : MB.Prefabs.UIGreyscaleMaterial;
		}

		private void SetUpPrice()
		{
			for (int i = 0; i < MB.Settings.metaCurrencies.Length; i++)
			{
				// The first pass matches slots to positions in MB.Settings.metaCurrencies and
				// turns off the slot for any currency the price lacks.
				var price = Model.price.FirstOrDefault(m => m.currency == MB.Settings.metaCurrencies[i]);
				
				if (price == null)
				{
					this.GetOrCreate(priceSlots, i).SetActive(false);
					continue;
				}
				
				this.GetOrCreate(priceSlots, i).SetUp(price.ToCurrency(), false);
			}
			
			int j = 0;
			// The second pass refills slots from index 0 in Model.price order. Together with
			// HideRest, this leaves exactly as many visible slots as Model.price has entries, in
			// that order.
			foreach (var price in Model.price)
			{
				this.GetOrCreate(priceSlots, j++).SetUp(price.ToCurrency(), false);
			}

			this.HideRest(priceSlots, j);
			// Prices are hidden entirely once the upgrade is bought.
			priceParent.SetActive(!IsUnlocked());
		}

		private void SetUpCheckmark()
		{
			checkmark.SetActive(IsUnlocked());
		}

		private void OnClick()
		{
			WorldBlackboardService.CapitalUpgradPreviewRequested.OnNext(CreatePreviewRequest());
		}

		private bool IsUnlocked() => WorldMB.CapitalService.IsUnlocked(Model);

		private void ShowUnlocked()
		{
			// Reuses the current position, so the slot stays in place while its icon, price and
			// checkmark switch to the unlocked state.
			SetUp(structure, Model, rect.anchoredPosition);
			unlockEffect.Play(true);
		}

		private void Refresh()
		{
			SetUpPrice();
			SetUpIcon();
		}

		private void SetUpHighlight(CapitalUpgradePreviewRequest request)
		{
			if (request.upgrade == Model)
			{
				highlight.Highlight();
				return;
			}
			
			highlight.Unhighlight();
		}

		private CapitalUpgradePreviewRequest CreatePreviewRequest()
		{
			return new CapitalUpgradePreviewRequest(structure, Model);
		}

		private void EditorSetUp()
		{
			this.EnsureComponent(rect, out rect);
			this.EnsureComponent(button, out button);
			this.EnsureComponent(icon, out icon, "Mask/Icon");
			this.EnsureComponent(frame, out frame, "Frame");
			
			EnsureComponent(priceParent, out priceParent, "ResourcesPoints");
			EnsureComponent(checkmark, out checkmark, "Checkmark");
			this.EnsureComponent(unlockEffect, out unlockEffect, "UnlockEffect");
			this.EnsureComponent(highlight, out highlight, "Highlight");
			
			this.EnsureArray(priceSlots, out priceSlots);
		}
	} 
}
