/*
 * Lists every upgrade level of a building past the first and lets the player pick one perk, choose
 * which good pays for each required goods set, and apply the upgrade. SetUp resets the pick and
 * the goods row, rebuilds the level slots and refreshes the content. Perk clicks from the level
 * slots arrive in OnPerkSlotClicked, which fills the goods row for that level. goodsIndexesCache
 * holds the chosen good per set and is shared by the goods row, the button check, the highlights
 * and the upgrade call. After an upgrade the whole panel is set up again.
 */
#nullable enable
using System.Collections.Generic;
using Rendania.Model;
using Rendania.View;
using Rendania.View.HUD;
using QFSW.QC;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Buildings.UI
{
    public class BuildingUpgradesPanel : GameMB
    {
        [SerializeField] ActivationLock activation = null!;
        [SerializeField] TMPro.TMP_Text header = null!;
        [SerializeField] Button upgradeButton = null!;
        [SerializeField] VerticalLayout levelsLayout = null!;
        [SerializeField] HorizontalLayout goodsLayout = null!;
        [SerializeField] RectTransform levelsParent = null!;
        [SerializeField] GameObject upgradeParent = null!;
        [SerializeField] GameObject maxLevelBlend = null!;
        [SerializeField] GameObject noGoodsText = null!;
        [SerializeField] List<GoodsSetSlot> goods = null!;
        [SerializeField] List<BuildingLevelSlot> levels = null!;
        [SerializeField] List<GoodsSetSlotHighlight> setsHighlights = null!;

        [Header("Settings")]
        [SerializeField] float defaultHeightOffset = 260f;
        [SerializeField] float upgradePanelHeight = 175f;

        // state
        UpgradableBuilding building = null!;
        BuildingPanel parentPanel = null!;

        UpgradePerkSlot? currentPerkSlot;
        BuildingLevelSlot? currentLevelSlot;
        /// <summary>
        /// Maps a required goods set index to the index of the good chosen within that set. A
        /// missing entry means the first good, and the map is cleared whenever the pick is reset.
        /// </summary>
        Dictionary<int, int> goodsIndexesCache = new();

        void Start()
        {
            // Registered once, so repeated SetUp calls add no duplicate click handlers.
            upgradeButton.AddCallback(UpgradeClicked);
        }

        public void SetUp(UpgradableBuilding building, BuildingPanel parentPanel)
        {
            this.building = building;
            this.parentPanel = parentPanel;

            // Drops the previous perk choice before the levels are rebuilt, so the button stays
            // disabled and the goods row stays empty until a perk is clicked.
            ResetPick();
            ResetGoods();
            SetUpHeader();
            SetUpLevels();
            SetUpBlend();
            Update();
            Show();
        }

        void Show() => activation.Release(this);

        public void Hide() => activation.Lock(this);

        void SetUpHeader()
        {
            header.text = GetText(building.IsMaxLevelReached()
                ? "GameUI_UpgradesPanel_RequirementsHeader_Max"
                : "GameUI_UpgradesPanel_RequirementsHeader_Next"
                );
        }

        void SetUpLevels()
        {
            var ls = building.UpgradableModel.levels;
            var index = 0;

            // Level model 0 is skipped, so slot 0 shows level 1. With four level models, three
            // slots show levels 1 to 3 and the rest are hidden.
            int FirstLevelIndex = 1;
            for (var i = FirstLevelIndex; i < ls.Length; i++)
            {
                var model = ls[i];
                GetOrCreate(levels, index++).SetUp(building, model, i, OnPerkSlotClicked);
            }

            this.HideRest(levels, index);
        }

        void ResetPick()
        {
            currentPerkSlot = null;
            currentLevelSlot = null;
            goodsIndexesCache.Clear();
        }

        void OnPerkSlotClicked(UpgradePerkSlot perkSlot, BuildingLevelSlot levelSlot)
        {
            currentPerkSlot = perkSlot;
            currentLevelSlot = levelSlot;
            SetUpGoods();
            SwitchNoGoodsText(false);
            Update();
        }

        void SetUpGoods()
        {
            var index = 0;
            // currentLevelSlot is set before this runs, by a perk click or a good change.
            foreach (var set in currentLevelSlot!.Model.requiredGoods)
            {
                // Each set shows the good picked for it, or its first good when nothing has been
                // picked yet.
                GetOrCreate(goods, index).SetUpActive(set, set.goods[GetGoodIndexPickedAt(index)].ToGood(), index++, null, OnGoodChanged, null);
            }

            this.HideRest(goods, index);
            goodsLayout.Rebuild(goods);
        }

        void ResetGoods()
        {
            this.HideRest(goods, 0);
            SwitchNoGoodsText(true);
        }

        void Update()
        {
            UpdateContent();
            UpdateButton();
            UpdateGoodsHighlights();
        }

        void UpdateContent()
        {
            // The upgrade area is shown only when construction is finished and another level
            // exists.
            var shouldShowUpgrade = building.BuildingState.finished && !building.IsMaxLevelReached();
            // Read before toggling, so the parent layouts are rebuilt only when the area's
            // visibility actually flips.
            var refreshParent = shouldShowUpgrade != upgradeParent.activeSelf;

            upgradeParent.SetActive(shouldShowUpgrade);
            levelsParent.SetBottom(shouldShowUpgrade ? upgradePanelHeight : 0);
            // With the default settings the resize offset is 260 when the upgrade area is shown
            // and 260 - 175 = 85 when it is hidden. This matches the bottom inset of 175 or 0 set
            // above.
            levelsLayout.SetResizeOffset(shouldShowUpgrade
                ? defaultHeightOffset
                : defaultHeightOffset - upgradePanelHeight
                );
            levelsLayout.Rebuild(levels);
            if (refreshParent)
                parentPanel.UpdateLayouts();
        }

        void UpdateButton()
        {
            // Stays disabled until a perk is picked. After that the building decides, using the
            // chosen level, the perk index and the good picked for each set.
            upgradeButton.interactable =
                currentPerkSlot != null && building.CanUpgrade(
                    currentLevelSlot!.Level,
                    currentPerkSlot.UpgradeIndex,
                    GetGoodPickedAt
                    );
        }

        void UpdateGoodsHighlights()
        {
            // With no perk picked there are no sets to check, so the existing highlights are left
            // as they are.
            if (currentPerkSlot == null)
                return;

            var index = 0;
            foreach (var set in currentLevelSlot!.Model.requiredGoods)
            {
                // Each highlight gets the number of alternatives in its set and whether storage
                // holds the good currently picked for it.
                GetOrCreate(setsHighlights, index).SetUp(set.goods.Length, HasEnoughGoodsFor(index++));
            }

            this.HideRest(setsHighlights, index);
        }

        void UpgradeClicked()
        {
            building.Upgrade(currentLevelSlot!.Level, currentPerkSlot!.UpgradeIndex, GetGoodPickedAt);
            // Running SetUp again clears the pick and refreshes the levels, header and blend for
            // the new building level.
            SetUp(building, parentPanel);
        }

        void SetUpBlend()
        {
            maxLevelBlend.SetActive(building.IsMaxLevelReached());
        }

        void SwitchNoGoodsText(bool isOn)
        {
            noGoodsText.SetActive(isOn);
        }

        void OnGoodChanged(int setIndex, int goodIndex)
        {
            // The choice is stored first so that SetUpGoods and Update read it, and the goods row,
            // button and highlights all use the new good.
            goodsIndexesCache[setIndex] = goodIndex;
            // something changed, update costs
            SetUpGoods();
            Update();
        }

        Good GetGoodPickedAt(int setIndex)
            => currentLevelSlot!.Model.requiredGoods[setIndex].goods[GetGoodIndexPickedAt(setIndex)].ToGood();

        /// <summary>
        /// Falls back to 0, the first good of the set, when the player has not changed that set.
        /// </summary>
        int GetGoodIndexPickedAt(int setIndex)
            => goodsIndexesCache.ContainsKey(setIndex)
                ? goodsIndexesCache[setIndex]
                : 0;

        bool HasEnoughGoodsFor(int setIndex) => StorageService.Main.IsAvailable(GetGoodPickedAt(setIndex));

        void EditorSetUp()
        {
            this.EnsureComponent(out activation);
            this.EnsureComponent(out header, "Upgrade/Header");
            this.EnsureComponent(out upgradeButton, "Upgrade/Button");
            EnsureComponent(out maxLevelBlend, "Upgrade/MaxLevelBlend");
            EnsureComponent(out noGoodsText, "Upgrade/Goods/PickText");
            this.EnsureComponent(out goodsLayout, "Upgrade/Goods/Slots");
            EnsureComponent(out upgradeParent, "Upgrade");
            this.EnsureComponent(out levelsParent, "Levels");
            this.EnsureComponent(out levelsLayout, "Levels");
            this.EnsureArray(out goods);
            this.EnsureArray(out levels);
            this.EnsureArray(out setsHighlights);
        }
    }
}
