/*
 * Shows the details of one capital upgrade picked in the popup: its name with the building level,
 * its rewards, its price and an unlock button. It opens on CapitalUpgradPreviewRequested, which
 * carries the structure and the upgrade. It falls back to the empty view on Awake, after an unlock
 * click, and, when resetOnEnable is set, when the panel closes. Clicking unlock only publishes
 * CapitalUpgradeRequested, leaving the purchase to its subscribers. Subclasses may replace the
 * displayed name and the buyability check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendania.Model.Meta;
using Rendania.View.UI;
using Rendania.Model;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Rendania.WorldMap.UI
{
	public class CapitalUpgradePreview : WorldMB
	{
		[SerializeField]
		private TMP_Text nameText;
		[SerializeField]
		private ButtonAdv unlockButton;
		[SerializeField]
		private GameObject mainContent;
		[SerializeField]
		private GameObject emptyContent;
		[SerializeField]
		private VerticalLayoutGroup[] layouts;

		[SerializeField]
		private List<MetaRewardPreviewSlot> rewardsSlots;
		[SerializeField]
		private List<MetaCurrencySlot> priceSlots;
		[SerializeField, Header("Settings")]
		private bool resetOnEnable = true;

		protected CapitalUpgradeModel model;
		CapitalStructureModel structure;


		private void Awake()
		{
			SwitchContent(false);
		}

		private void Start()
		{
			StartButtons();
			PrepareForEvents();
		}

		protected virtual void PrepareForEvents()
		{
			WorldBlackboardService.CapitalUpgradPreviewRequested.WhenActive(this).Subscribe(Show).AddTo(this);
			WorldBlackboardService.CapitalUpgradePanelClosed.WhenActive(this).Where(_ => resetOnEnable).Subscribe(_ => SwitchContent(false)).AddTo(this);
		}

		private void StartButtons()
		{
			unlockButton.OnClick.Subscribe(_ => Unlock()).AddTo(this);
		}

		private void Show(CapitalUpgradePreviewRequest request)
		{
			// Both fields must be set before the setup calls below, which all read them.
			this.model = request.upgrade;
			this.structure = request.structure;
			SetUpTexts();
			SetUpButton();
			SetUpRewards();
			SetUpPrice();
			SwitchContent(true);
		}

		private void SetUpTexts()
		{
			nameText.text = GetDisplayName();
		}

		protected virtual string GetDisplayName()
		{
			return $"{model.displayName} {GetText("WorldUI_CapitalStructure_Level", GetBuildingLevel())}";
		}

		private int GetBuildingLevel()
		{
			// One-based position in the structure's upgrade list, so the third upgrade shows level
			// 3; an upgrade missing from the list gives 0.
			return Array.IndexOf(structure.upgrades, model) + 1;
		}

		private void SetUpRewards()
		{
			int i = 0;
			foreach (var reward in model.rewards)
			{
				this.GetOrCreate(rewardsSlots, i++).SetUp(reward);
			}

			this.HideRest(rewardsSlots, i);
		}

		private void SetUpPrice()
		{
			int i = 0;
			foreach (var price in GetPrice())
			{
				// An unlocked upgrade fills no slots, so HideRest below hides every price slot.
				if (IsUnlocked()) continue;
				this.GetOrCreate(priceSlots, i++).SetUp(price.ToCurrency(), false);
			}

			this.HideRest(priceSlots, i);
		}

		private MetaCurrencyRef[] GetPrice()
		{
			if (!MB.IsIronman)
			{
				return model.price;
			}
			
			return model.ironmanPrice;
		}

		private void SetUpButton()
		{
			unlockButton.SetActive(!IsUnlocked());
			if (IsUnlocked())
			{
				return;
			}

			// Only reached for locked upgrades; the button stays visible but cannot be used while
			// CanBeBought is false.
			unlockButton.CanInteract = CanBeBought();
		}

		protected virtual bool CanBeBought() => WorldMB.CapitalService.CanBeBought(structure, model);

		private bool IsUnlocked() => WorldMB.CapitalService.IsUnlocked(model);

		private void Unlock()
		{
			WorldMB.WorldBlackboardService.CapitalUpgradeRequested.OnNext(model);
			PlayUnlockSound();
			// The view returns to empty right after the request is published, before any result of
			// the purchase is shown.
			SwitchContent(false);
		}

		private void PlayUnlockSound()
		{
			MB.SoundsManager.PlaySoundEffect(MB.Sounds.CapitalUpgradeBought);
		}

		private void SwitchContent(bool showModel)
		{
			mainContent.SetActive(showModel);
			emptyContent.SetActive(!showModel);
		}

		private void Update()
		{
			// Each listed layout group is marked for rebuild every frame, so sizes follow changes
			// in text and slots without explicit calls.
			foreach (var layout in layouts)
			{
				LayoutRebuilder.MarkLayoutForRebuild(layout.transform as RectTransform);
			}
		}

		private void EditorSetUp()
		{
			this.EnsureComponent(nameText, out nameText, "Content/Header/Name");
			this.EnsureComponent(unlockButton, out unlockButton, "Content/Button");
			EnsureComponent(mainContent, out mainContent, "Content");
			EnsureComponent(emptyContent, out emptyContent, "EmptyText");
			this.EnsureArray(layouts, out layouts);
			this.EnsureArray(priceSlots, out priceSlots);
			this.EnsureArray(rewardsSlots, out rewardsSlots);
		}
	} 
}
