/*
 * Shows the capital upgrade panel and carries out upgrade purchases outside Ironman mode. On a
 * panel request, Show first computes how many upgrade rows each level needs. It then hands those
 * counts and the layout to every structure slot and level badge so they line up, and defers
 * scrolling to the player's level. A purchase request asserts affordability, removes the price,
 * records the paid price and the unlock in meta state, and consumes the rewards. Only then does it
 * publish CapitalUpgradeUnlocked, so listeners redraw from the updated state; hiding the panel
 * publishes CapitalUpgradePanelClosed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Model.Meta;
using Rendania.Services;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using Rendania.View.Popups;
using UnityEngine.Serialization;
using Unit = UniRx.Unit;

namespace Rendania.WorldMap.UI
{
	public class CapitalUpgradePopup : Popup, IWorldObject
	{
		[SerializeField]
		private Button closeButton;
		[SerializeField]
		private ScrollRect scrollRect;
		[SerializeField]
		private RectTransform demoBlend;
		[SerializeField]
		private List<StructureUpgradeSlot> slots;
		[SerializeField]
		private List<CapitalUpgradeLevelBadge> levelBadges;

		[Header("Layout")]
		[SerializeField]
		private Layout layout;

		/// <summary>
		/// Row count per level, indexed by level; rebuilt on every Show and read by the slots, the
		/// badges and SumLevels.
		/// </summary>
		private int[] levelsAmounts;


		protected override void Start()
		{
			base.Start();
			StartButtons();
			PrepareForEvents();
		}

		private void StartButtons()
		{
			closeButton.OnClickAsObservable().Subscribe(_ => Hide()).AddTo(this);
		}

		private void PrepareForEvents()
		{
			// Both requests are ignored in Ironman mode, so this popup neither buys nor opens
			// there.
			this.GetWorldBlackboardService().CapitalUpgradeRequested
				.WhenActive(this)
				.Where(_ => !IronmanService.IsIronmanMode)
				.Subscribe(BuyUpgrade)
				.AddTo(this);
			
			this.GetWorldBlackboardService().CapitalUpgradePanelRequested
				.WhenActive(this)
				.Where(_ => !IronmanService.IsIronmanMode)
				.Subscribe(Show)
				.AddTo(this);
		}

		public void Show(bool playShowAnim)
		{
			// Must run first, because the slots and badges receive this array and compute their
			// positions from it.
			CacheLevelAmounts();
			SetUpSlots();
			SetUpLevelBadges();
			SetUpScrollRect().Forget();
			AnimateShow(playShowAnim);
		}

		private void CacheLevelAmounts()
		{
			levelsAmounts = CalculateLevelsAmounts();
		}

		private void SetUpSlots()
		{
			int i = 0;
			foreach (var structure in Settings.capitalStructures)
			{
				// Slots are reused by index, and those beyond the number of structures are hidden
				// by HideRest.
				this.GetOrCreate(slots, i++).SetUp(structure, levelsAmounts, layout);
			}

			this.HideRest(slots, i);
		}

		private void SetUpLevelBadges()
		{
			int i = 0;
			for (; i < IronmanService.MetaConfig.levels.Length; i++)
			{
				this.GetOrCreate(levelBadges, i).SetUp(i, levelsAmounts, layout);
			}

			this.HideRest(levelBadges, i);
		}

		private Vector2 GetBackgroundsStrechedSize(int level)
		{
			float from = layout.lowerPadding + SumLevels(level - 1) + (level - 2) * layout.levelSpacing;
			float to = layout.lowerPadding + SumLevels(level) + (level - 2) * layout.levelSpacing;

			return new Vector2(from, to - from);
		}

		private float SumLevels(int requiredLevel)
		{
			float result = 0;

			// Inclusive of requiredLevel, unlike the badge's SumPreviousLevels, which stops before
			// it.
			for (int i = 0; i <= requiredLevel; i++)
			{
				result += levelsAmounts[i] * layout.spacing;
			}

			return result;
		}

		private void BuyUpgrade(CapitalUpgradeModel model)
		{
			Assert.IsTrue(CanAfford(model));
			PayForUpgrade(model);
			Unlock(model);
			// Fired after the state changes, so the slots and badges that refresh on this event
			// read the new unlock.
			CallEvents(model);
			SendAnalytics(model);
		}

		private void PayForUpgrade(CapitalUpgradeModel model)
		{
			MetaEconomyService.Remove(model.price);
			// Stores the price actually paid, converted to currencies, under the upgrade's name;
			// buying the same name again overwrites the entry.
			MetaStateService.Capital.unlockedUpgradesPrices[model.Name] =
				model.price
					.Select(c => c.ToCurrency())
					.ToArray();
		}

		private void Unlock(CapitalUpgradeModel model)
		{
			MetaStateService.Capital.unlockedUpgrades.Add(model.Name);
			MetaStateService.Capital.currentCycleUnlockedUpgrades.Add(model.Name);

			foreach (var reward in model.rewards)
			{
				reward.Consume();
			}
		}

		private void CallEvents(CapitalUpgradeModel model)
		{
			this.GetWorldBlackboardService().CapitalUpgradeUnlocked.OnNext(model);
		}

		private void SendAnalytics(CapitalUpgradeModel model)
		{
			AnalyticsService.MetaEconomy.SendUpgradeBought(model);
		}

		private bool CanAfford(CapitalUpgradeModel model) =>
			MetaEconomyService.Have(model.price);

		private int[] CalculateLevelsAmounts()
		{
			int[] amounts = new int[IronmanService.MetaConfig.levels.Length];

			for (int i = 0; i < IronmanService.MetaConfig.levels.Length; i++)
			{
				amounts[i] = CalculateMaxAmountForLevel(i);
			}

			return amounts;
		}

		private int CalculateMaxAmountForLevel(int level)
		{
			int max = 0;

			foreach (var structure in Settings.capitalStructures)
			{
				// Example: if one structure has two upgrades requiring level 3 and another has
				// one, level 3 gets 2 rows; a level with no upgrades gets 0.
				int count = structure.upgrades.Count(u => u.requiredLevel == level);

				if (count > max)
				{
					max = count;
				}
			}

			return max;
		}

		protected override GameObject GetMainParent() => content.gameObject;

		private async UniTask SetUpScrollRect()
		{
			// Setting the position is deferred past Tasks.Yield, tied to the popup's destroy
			// token, instead of happening inside Show.
			await Tasks.Yield(GetDestroyToken());

			scrollRect.verticalNormalizedPosition = GetNormalizedPositon();
		}

		private float GetNormalizedPositon()
		{
			if (MetaStateService.Level.level <= 2)
			{
				return 0;
			}

			if (MetaEconomyService.IsLastLevel(MetaStateService.Level))
			{
				return 1;
			}

			// Example: level 5 with 10 configured levels gives (5-1)/10 = 0.4; levels up to 2 pin
			// the view to the bottom (0) and the last level pins it to the top (1).
			return (MetaStateService.Level.level - 1) / (float)IronmanService.MetaConfig.levels.Length;
		}

		public override void Hide()
		{
			base.Hide();
			// The preview listens to this event to clear its content.
			this.GetWorldBlackboardService().CapitalUpgradePanelClosed.OnNext(Unit.Default);
		}

		protected override void EditorSetUp()
		{
			base.EditorSetUp();
			this.EnsureComponent(scrollRect, out scrollRect, "Content/ScrollView");
			this.EnsureComponent(closeButton, out closeButton, "Content/CloseButton");
			this.EnsureComponent(demoBlend, out demoBlend, "Content/ScrollView/Viewport/Content/Blend");
			this.EnsureArray(slots, out slots);
			this.EnsureArray(levelBadges, out levelBadges);
		}

		[Serializable]
		public class Layout
		{
			public float lowerPadding = 160;
			public float levelSpacing = 20;
			public float spacing = 160;
		}
	}
}
