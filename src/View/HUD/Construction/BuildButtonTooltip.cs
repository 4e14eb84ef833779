/*
 * Fills a build button tooltip from one BuildingModel: name, description, built count,
 * construction cost slots, icons, an optional recipes panel and an optional key footnote, then
 * animates it in next to the target. While shown, it holds the construction service's
 * moving-between lock and checks every frame for next or previous building input. OnHide releases
 * that lock. The layout groups are marked for rebuild one frame after Show, once the content has
 * changed.
 */
using System.Collections.Generic;
using Rendania.Buildings;
using Rendania.Model;
using Rendania.Services;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Cysharp.Threading.Tasks;

namespace Rendania.View.HUD.Construction {
public class BuildButtonTooltip : Tooltip {

    [SerializeField] TMP_Text nameText;
    [SerializeField] TMP_Text descText;
    [SerializeField] TMP_Text amountText;
    [SerializeField] TMP_Text selectKeyText;
    [SerializeField] GameObject selectKeyParent;
    [SerializeField] GameObject previewKeyParent;
    [SerializeField] GameObject footnoteParent;
    [SerializeField] Image icon;
    [SerializeField] Image moveableIcon;
    [SerializeField] RectTransform rt;
    [SerializeField] BuildButtonTooltipRecipesPanel recipesPanel;
    [SerializeField] List<RangeGoodSlot> slots;
    [SerializeField] LayoutGroup[] layoutGroups;

    /// <summary>
    /// Show sets this before any setup step runs, because every SetUp method and the per-frame
    /// input check read it.
    /// </summary>
    BuildingModel model;

    /// <summary>
    /// Show stores the model first. The layout rebuild is started without being awaited, so it runs
    /// a frame after AnimateShow begins.
    /// </summary>
    public void Show(RectTransform target, BuildingModel model, bool showFootnote, bool showRecipes, TooltipSettings tooltipSettings = null) {
        this.model = model;

        SetUpTexts();
        SetUpSlots();
        SetUpIcons();
        SetUpRecipes(showRecipes);
        SetUpFootnote(showFootnote);
        LockMovingBetween();
        SetUpLayoutGroups().Forget();
        AnimateShow(target, tooltipSettings);
    }

    void SetUpTexts() {
        nameText.text = GetNameText();
        descText.text = model.ListDescription;
        amountText.text = GetText("GameUI_BuildingSlotTooltip_BuildingCounter",
            GameMB.ConstructionService.GetAggregatedAmount(model));
    }

    /// <summary>
    /// Appends the shortcut in brackets when one exists, so "Farm" with shortcut "Q" becomes "Farm
    /// [Q]".
    /// </summary>
    string GetNameText() {
        if (!MB.BuildingsShortcutsService.HasShortcut(model)) {
            return model.displayName.Text;
        }

        return model.displayName.Text + " [" + MB.BuildingsShortcutsService.GetShortcutText(model) + "]";
    }

    /// <summary>
    /// When the footnote is off, the key texts are left untouched. Otherwise the preview hint is
    /// always shown, and the select hint follows CanShow, so it is hidden while gamepad input is
    /// active.
    /// </summary>
    void SetUpFootnote(bool showFootnote) {
        if (!showFootnote) {
            footnoteParent.SetActive(false);
            return;
        }

        selectKeyText.text = MB.InputService.GetControlDisplayString(MB.InputConfig.MoveToNextBuilding);
        selectKeyParent.SetActive(CanShow());
        previewKeyParent.SetActive(true);
        footnoteParent.SetActive(true);
    }

    /// <summary>
    /// Only workshop and institution models get the recipes panel. Any other model hides it even
    /// when showRecipes is true.
    /// </summary>
    void SetUpRecipes(bool showRecipes) {
        if (!showRecipes) {
            recipesPanel.Hide();
            return;
        }

        if (model is WorkshopModel workshopModel) {
            recipesPanel.Show(workshopModel);
            return;
        }

        if (model is InstitutionModel institutionModel) {
            recipesPanel.Show(institutionModel);
            return;
        }

        recipesPanel.Hide();
    }

    /// <summary>
    /// True only when the construction service allows it and gamepad input is not active. It gates
    /// both the select hint and the per-frame key check.
    /// </summary>
    bool CanShow() {
        return GameMB.ConstructionService.CanShow(model) && !MB.InputService.IsGamepad.Value;
    }

    /// <summary>
    /// Fills one slot per construction cost good, in the order returned, with the amount now in
    /// storage. The number of used slots then goes to HideRest for the leftover ones.
    /// </summary>
    void SetUpSlots() {
        var count = 0;
        foreach (var good in GameMB.ConstructionService.GetConstructionCostFor(model)) {
            GetOrCreate(slots, count++).SetUp(good, GetAmount(good));
        }

        HideRest(slots, count);
    }

    int GetAmount(Good good) {
        return GameMB.StorageService.GetStorage().GetAmount(good.name);
    }

    void SetUpIcons() {
        icon.sprite = model.icon;
        moveableIcon.SetActive(GameMB.ConstructionService.CanBeMoved(model));
    }

    void Update() {
        UpdateMovingBetween();
    }

    void UpdateMovingBetween() {
        CheckForSelecting();
    }

    /// <summary>
    /// Update calls this every frame. If both keys fire in the same frame, next wins over previous.
    /// The chosen call gets the model's name to find the neighbouring building.
    /// </summary>
    void CheckForSelecting() {
        if (!CanShow()) {
            return;
        }

        if (MB.InputService.WasTriggered(MB.InputConfig.MoveToNextBuilding, false)) {
            GameMB.ConstructionService.ShowNext(model.Name);
            return;
        }

        if (MB.InputService.WasTriggered(MB.InputConfig.MoveToPrevBuilding, false)) {
            GameMB.ConstructionService.ShowPrev(model.Name);
            return;
        }
    }

    /// <summary>
    /// Waits one frame, cancelled if the tooltip is destroyed, so the layouts are marked after the
    /// texts, slots and panel set this frame.
    /// </summary>
    async UniTaskVoid SetUpLayoutGroups() {
        await Tasks.DelayFrame(1, GetDestroyToken());
        foreach (var layoutGroup in layoutGroups) {
            LayoutRebuilder.MarkLayoutForRebuild(layoutGroup.transform as RectTransform);
        }
    }

    /// <summary>
    /// Releases the lock taken in Show. The release is skipped when the game is not active.
    /// </summary>
    protected override void OnHide() {
        if (!GameMB.IsGameActive) {
            return;
        }
        ReleaseMovingBetween();
    }

    /// <summary>
    /// The tooltip itself is the lock owner, and ReleaseMovingBetween passes the same instance.
    /// </summary>
    void LockMovingBetween() {
        GameMB.ConstructionService.MovingBetweenLock.Lock(this);
    }
    
    void ReleaseMovingBetween() {
        GameMB.ConstructionService.MovingBetweenLock.Release(this);
    }

    /// <summary>
    /// Binds serialized references to child objects by path, such as "Footnote/SelectText", and
    /// fills the slot and layout group lists.
    /// </summary>
    protected override void EditorSetUp() {
        base.EditorSetUp();
        EnsureComponent(rt, out rt);
        EnsureComponent(nameText, out nameText, "Name");
        EnsureComponent(descText, out descText, "Desc");
        EnsureComponent(icon, out icon, "Image");
        EnsureComponent(moveableIcon, out moveableIcon, "MoveableIcon");
        EnsureComponent(selectKeyParent, out selectKeyParent, "Footnote/SelectText");
        EnsureComponent(previewKeyParent, out previewKeyParent, "Footnote/PreviewText");
        EnsureComponent(footnoteParent, out footnoteParent, "Footnote");
        EnsureComponent(recipesPanel, out recipesPanel, "Recipes");
        EnsureArray(slots, out slots);
        EnsureArray(layoutGroups, out layoutGroups);
    }

}

}
