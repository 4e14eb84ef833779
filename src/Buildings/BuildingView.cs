/*
 * Drives the look of a building through plan, construction and finished states. Construction
 * progress is forwarded to a ConstructionAnimator, which is set up on its first update. Delivered
 * goods are drawn as piles held in a ConstructionGoodsPiles instance, and ConstructionFinished,
 * ResetConstruction and Dispose release those piles. Status icons change only when their state
 * really changes, and each change re-runs the icon layout. Upgrade parts are refreshed together
 * from the current level and the upgrade table.
 */
using System;
using DG.Tweening;
using DG.Tweening.Core.Easing;
using Rendania.Buildings;
using Rendania.Model;
using Rendania.Model.Sound;
using Rendania.Services;
using Rendania.View;
using Rendania.View.Utils;
using TMPro;
using UnityEngine;

namespace Rendania.Buildings {
public abstract class BuildingView : GameMB, IDisposable {

    readonly ConstructionGoodsPiles piles = new ConstructionGoodsPiles();

    [SerializeField]
    ConstructionAnimator constructionAnimator;
    [SerializeField]
    Transform rotationParent;
    [SerializeField]
    Transform uiParent;
    [SerializeField]
    protected GameObject entranceIcon;
    [SerializeField]
    GameObject noBuildersIcon;
    [SerializeField]
    protected GameObject sleepingIcon;
    [SerializeField]
    protected GameObject noGoodsIcon;
    [SerializeField]
    SpritesLayout iconsLayout;
    [SerializeField]
    SoundRef panelBackgroundSound;
    [SerializeField]
    BuildingUpgradePart[] upgradeParts;

    public SoundModel PanelBackgroundSound => panelBackgroundSound?.GetNext();
    public Transform UIParent => uiParent;

    /// <summary>
    /// Runs only in debug mode and only when the building model asks for it. It writes the display
    /// name into a child named DebugName under the UI parent.
    /// </summary>
    void Start() {
        if (!IsDebugMode) { return; }
        if (!GetComponent<Building>().BuildingModel.showDebugName) { return; }
        var debugName = uiParent.Find("DebugName").GetComponent<TMP_Text>();
        debugName.text = GetComponent<Building>().BuildingModel.displayName.Text;
        debugName.SetActive(true);
    }

    public void UpdateConstruction(float progress, Vector2Int size, bool isActive) {
        // The animator builds its construction visuals for the footprint size the first time it is
        // updated, and again whenever it reports it is not ready.
        if (!constructionAnimator.IsReady) {
            constructionAnimator.SetUpBuildingProcess(size);
        }
        constructionAnimator.UpdateProgress(progress, isActive);
    }

    public virtual void ShowAsPlan(bool canBePlaced) => SwitchEntranceIcon(true);

    public virtual void ShowAsConstruction() => SwitchEntranceIcon(false);

    public void SwitchEntranceIcon(bool isOn) {
        if (entranceIcon == null) { return; }
        entranceIcon.SetActive(isOn);
    }

    /// <summary>
    /// Releases the goods piles and construction visuals, and clears both construction warning
    /// icons so they stay hidden on the finished building.
    /// </summary>
    public void ConstructionFinished() {
        piles.Dispose();
        constructionAnimator.Dispose();
        ShowMissingBuilders(false);
        ShowMissingGoods(false);
    }

    public void ShowMoved(Vector2Int buildingPos, Vector2Int buildingSize) {
        piles.UpdatePosition(buildingPos, buildingSize);
    }

    /// <summary>
    /// Each step turns the model a quarter turn the other way around Y. The pivot then shifts so
    /// the rotated footprint keeps the same origin corner. For a 2x3 building, rotation 1 moves it
    /// to (3,0,0) and rotation 2 to (2,0,3). Values outside 0..3 still rotate but keep the previous
    /// offset.
    /// </summary>
    public virtual void ShowRotation(int rotation, Vector2Int size) {
        rotationParent.localRotation = Quaternion.Euler(new Vector3(0, rotation * -90));
        if (rotation == 0) { SetRotatorPosition(new Vector3(0, 0, 0)); }
        if (rotation == 1) { SetRotatorPosition(new Vector3(size.y, 0, 0)); }
        if (rotation == 2) { SetRotatorPosition(new Vector3(size.x, 0, size.y)); }
        if (rotation == 3) { SetRotatorPosition(new Vector3(0, 0, size.x)); }
    }

    void SetRotatorPosition(Vector3 localPos) => rotationParent.localPosition = localPos;

    public void ShowMissingBuilders(bool show) {
        // Returns early when the icon is absent or already in the requested state, so the layout
        // is recalculated only on a real change.
        if (!noBuildersIcon || noBuildersIcon.activeSelf == show) { return; }
        noBuildersIcon.SetActive(show);
        RebuildIcons();
    }

    public void ShowMissingGoods(bool show) {
        if (!noGoodsIcon || noGoodsIcon.activeSelf == show) { return; }
        noGoodsIcon.SetActive(show);
        RebuildIcons();
    }

    public void ShowSleeping(bool show) {
        if (!sleepingIcon || sleepingIcon.activeSelf == show) { return; }
        sleepingIcon.SetActive(show);
        RebuildIcons();
    }

    public void Show() {
        piles.Show();
        rotationParent.gameObject.SetActive(true);
        uiParent.gameObject.SetActive(true);
    }

    public void Hide() {
        piles.Hide();
        rotationParent.gameObject.SetActive(false);
        uiParent.gameObject.SetActive(false);
    }

    public void ShowGoodDelivered(string goodName, int amount, Vector2Int field, Vector2Int size) 
        => piles.ShowGood(goodName, amount, field, size);

    /// <summary>
    /// Replays every stored good through the delivery path so the piles match the collection. Goods
    /// beyond the pile capacity are dropped, as they are in ShowGood.
    /// </summary>
    public void RestoreGoods(LimitedGoodsCollection deliveredGoods, Vector2Int field, Vector2Int size) {
        foreach (var pile in deliveredGoods.goods) {
            ShowGoodDelivered(pile.Key, pile.Value, field, size);
        }
    }

    protected void RebuildIcons() => iconsLayout?.Recalculate();

    public void Dispose() => piles.Dispose();

    /// <summary>
    /// Each part decides its own visibility from the level and the per-level upgrade flags.
    /// </summary>
    public void ShowUpgradesLevel(int currentLevel, bool[][] upgrades) {
        foreach (var item in upgradeParts) {
            item.Adjust(currentLevel, upgrades);
        }
    }

    /// <summary>
    /// Clears the piles and feeds the animator zero progress as inactive. In the shown animators
    /// this puts the building back at its sunken position.
    /// </summary>
    public void ResetConstruction(Vector2Int size) {
        piles.Dispose();
        UpdateConstruction(0f, size, false);
    }

    /// <summary>
    /// Fills serialized references from child objects found by path, then hides the entrance icon
    /// by default.
    /// </summary>
    public virtual void EditorSetUp() {
        this.EnsureComponent(constructionAnimator, out constructionAnimator);
        this.EnsureComponent(rotationParent, out rotationParent, "ToRotate");
        EnsureComponent(entranceIcon, out entranceIcon, "ToRotate/Entrance/Icon");
        this.EnsureComponent(uiParent, out uiParent, "ToRotate/UI");
        this.EnsureComponent(iconsLayout, out iconsLayout, "ToRotate/UI");
        EnsureComponent(noBuildersIcon, out noBuildersIcon, "ToRotate/UI/NoBuildersIcon");
        EnsureComponent(noGoodsIcon, out noGoodsIcon, "ToRotate/UI/NoGoodsIcon");
        EnsureComponent(sleepingIcon, out sleepingIcon, "ToRotate/UI/SleepingIcon");
        this.EnsureArray(upgradeParts, out upgradeParts);
        entranceIcon?.SetActive(false);
    }

    void EditorShowElements() {
        entranceIcon.SetActive(true);
        noBuildersIcon.SetActive(true);
    }

    void EditorHideElements() {
        entranceIcon.SetActive(false);
        noBuildersIcon.SetActive(false);
    }
}
}
