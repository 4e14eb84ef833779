/*
 * Drives the goods bar on the HUD. It is a row of category slots, and picking one fills a second
 * row with that category's goods. Once the game is ready, SetUp configures the slots in a fixed
 * order, subscribes to resolution, discovery and tracking changes, and picks the first regular
 * category. current holds the picked slot, or null when the goods row is hidden. Clicking the
 * picked slot again toggles it off. Any change in which category slots are active goes back
 * through RebuildLayout, so the row layout and panel width stay in step.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Rendania.Model;

namespace Rendania.View.HUD
{
    public class GoodsHUD : GameMB
    {

        [Header("Settings")]
        [SerializeField] private float baseWidthDefault = 140;
        /// <summary>
        /// Used instead of baseWidthDefault outside the first two tutorials, leaving room for the
        /// extra HUD there.
        /// </summary>
        [SerializeField] private float baseWidthWithTanks = 180;
        [SerializeField] private int goodsAmountDefault = 9;
        /// <summary>
        /// Passed to goodsLayout when the device reports a narrow screen; otherwise
        /// goodsAmountDefault is used.
        /// </summary>
        [SerializeField] private int goodsAmountNarrow = 7;

        [SerializeField] private GameObject goodsParent;
        [SerializeField] private SimpleHorizontalResizer resizer;
        [SerializeField] private HorizontalLayout layout;
        [SerializeField] private GridLayout goodsLayout;
        [SerializeField] private HeartSacrificeMarker heartSacrificeMarker;
        [SerializeField] private TrackedGoodsHUDSlot trackedSlot;
        [SerializeField] private List<GoodsHUDSlot> goodsSlots;
        /// <summary>
        /// Index 0 of this list is the tracked slot, and the configured categories fill the indices
        /// from 1 upward.
        /// </summary>
        [SerializeField] private List<GoodsCategoryHUDSlot> categoriesSlots;

        /// <summary>
        /// The picked category slot, or null when no category is open.
        /// </summary>
        private GoodsCategoryHUDSlot current;

        #region Setup

        private void Start() => CallWhenGameReady(SetUp);

        /// <summary>
        /// Categories must be set up before PickInitialCategory, which reads categoriesSlots[1].
        /// The heart marker comes last so it receives the filled slot list.
        /// </summary>
        private void SetUp()
        {
            SetUpTanksBars();
            SetUpTrackedCategory();
            SetUpCategories();
            PrepareForEvents();
            PrepareForGoodsDiscovery();
            PickInitialCategory();
            SetUpHearthSacreficeMarker();
        }

        private void PrepareForEvents()
        {
            MB.ClientPrefsService.Resolution
                .Subscribe(_ => AdjustToResolution())
                .AddTo(this);
        }

        private void SetUpTanksBars() => resizer.SetBaseWidth(IsRainpunkHUDActive()
            ? baseWidthWithTanks
            : baseWidthDefault);

        /// <summary>
        /// True everywhere except the first and second tutorial biomes.
        /// </summary>
        private bool IsRainpunkHUDActive() => !TutorialService.IsFirstTutorial(Biome)
            && !TutorialService.IsSecondTutorial(Biome);

        private void SetUpHearthSacreficeMarker() => heartSacrificeMarker.SetUp(categoriesSlots);

        /// <summary>
        /// The tracked slot has no category of its own. Its activation callback rebuilds the
        /// layout, because the slot appears or disappears as tracking changes.
        /// </summary>
        private void SetUpTrackedCategory() => trackedSlot.SetUp(category: null,
            OnCategoryClicked,
            activationCallback: RebuildLayout);

        private void SetUpCategories()
        {
            // Only categories flagged showOnHUD take a slot, so slot indices can differ from the
            // settings order. For example, if the second of three categories is hidden, the others
            // land at indices 1 and 2.
            var slotIdx = 1; // Idx 0 is trackedSlot
            foreach (var good in MB.Settings.GoodsCategories)
            {
                if (!good.showOnHUD) continue;

                GetOrCreate(categoriesSlots, slotIdx++)
                    .SetUp(good, OnCategoryClicked, RebuildLayout);
            }

            RebuildLayout();
        }

        /// <summary>
        /// Opens the first configured HUD category, skipping the tracked slot at index 0.
        /// </summary>
        private void PickInitialCategory() => Pick(categoriesSlots[1]);

        private void PrepareForGoodsDiscovery()
        {
            GameBlackboardService.OnGoodDiscovered
                .Subscribe(OnGoodDiscovered)
                .AddTo(this);

            StoragePrefsService.OnTrackingChanged
                .DelayFrame(1) // delay so upper slots are ready when tracked position is set
                .Subscribe(_ => OnTrackingChanged())
                .AddTo(this);
        }

        #endregion

        #region Events

        private void OnGoodDiscovered(string goodName)
        {
            // Refreshes the goods row only when the open category includes the newly discovered
            // good. Other discoveries do not change what is shown.
            if (current == null) return;
            if (!current.IsTracked(goodName)) return;

            ShowGoods(current.GetGoodsToShow());
        }

        private void OnTrackingChanged()
        {
            // The goods row is refreshed only while the tracked slot is open. The layout is
            // rebuilt in every case, because the tracked slot may have been activated or
            // deactivated.
            if (trackedSlot == current)
                ShowGoods(current.GetGoodsToShow());

            RebuildLayout();
        }

        private void RebuildLayout()
        {
            layout.Rebuild(categoriesSlots);
            // The panel width follows the number of active category slots, counting the tracked
            // slot when it is active.
            resizer.Resize(categoriesSlots.Count(c => c.ActiveSelf));
        }

        #endregion


        private void OnCategoryClicked(GoodsCategoryHUDSlot slot)
        {
            // Clicking the open category closes it and hides the goods row instead of opening it
            // again.
            if (current == slot)
            {
                current.Unpick();
                current = null;
                HideGoods();
                return;
            }

            Pick(slot);
        }

        private void Pick(GoodsCategoryHUDSlot slot)
        {
            // Unpicks the previous slot first, so only one slot is marked as picked at a time.
            current?.Unpick();
            current = slot;
            current.Pick();

            ShowGoods(current.GetGoodsToShow());
        }

        private void ShowGoods(List<string> goods)
        {
            // Goods fill slots from index 0 in list order, and goodsIdx ends as the count of slots
            // in use. For example, 5 goods use slots 0 to 4, and goodsIdx is 5 when the layout
            // rebuilds and the remaining slots are hidden.
            var goodsIdx = 0;
            foreach (var good in goods)
                GetOrCreate(goodsSlots, goodsIdx++).SetUp(MB.Settings.GetGood(good));

            goodsLayout.Rebuild(goodsSlots, goodsIdx);
            this.HideRest(goodsSlots, goodsIdx);
            goodsParent.SetActive(true);
        }

        private GoodCategoryModel GetCategoryFromGood(string goodName) => MB.Settings.GetGood(goodName).category;

        private void HideGoods() => goodsParent.SetActive(false);

        /// <summary>
        /// Switches the number handed to the goods layout between the narrow and default settings,
        /// depending on the device's screen.
        /// </summary>
        private void AdjustToResolution() => goodsLayout.SetAmount(
            MB.DeviceService.IsNarrowScreen()
            ? goodsAmountNarrow
            : goodsAmountDefault);


        private void EditorSetUp()
        {
            EnsureComponent(goodsParent, out goodsParent, name: "GoodsSlots");
            EnsureComponent(resizer, out resizer, name: "Left Panel");
            EnsureComponent(layout, out layout, name: "CategorySlots");
            EnsureComponent(goodsLayout, out goodsLayout, name: "GoodsSlots");
            EnsureComponent(heartSacrificeMarker, out heartSacrificeMarker, name: "SacrificeMarker");
            EnsureArray(goodsSlots, out goodsSlots);
            EnsureArray(categoriesSlots, out categoriesSlots);

            // The goods row starts hidden and first appears when a category is picked.
            goodsParent.SetActive(false);
        }
    }
}
