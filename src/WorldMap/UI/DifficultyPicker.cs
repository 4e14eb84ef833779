/*
 * Drives a dropdown of difficulties for a biome, while subclasses decide which difficulties are
 * visible, which can be picked, which is chosen first and where the last pick is saved. SetUp
 * stores the biome and callback, drops the cached list, settles the current difficulty, fills the
 * dropdown and refreshes the modifier text. A dropdown change maps the option position back into
 * the cached list, and a valid pick is stored, saved, shown and passed to the callback. Dropdown
 * and tooltip events are ignored unless the build's demo flag equals activeInDemo.
 */
using System;
using System.Linq;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Services;
using Rendania.View.UI;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Rendania.WorldMap.UI {

public abstract class DifficultyPicker : WorldMB {

    [SerializeField] bool activeInDemo = true;
    [SerializeField] TMP_Dropdown dropdown;
    [SerializeField] TMP_Text modifierText;
    [SerializeField] TooltipTrigger tooltipTrigger;

    protected abstract bool CanBeSeen(DifficultyModel model);
    protected abstract void SaveDifficultyAsLastPicked(DifficultyModel difficulty);
    protected abstract bool CanPickDifficulty(DifficultyModel model);
    protected abstract DifficultyModel GetInitialDifficulty();
    protected abstract bool ShouldShowSeasonalEffectsOnTooltip();

    BiomeModel biome;
    DifficultyModel difficulty;
    Action<DifficultyModel> callback;
    /// <summary>
    /// Cached visible difficulties sorted by index; null means the next GetDifficulties rebuilds
    /// it. Option positions in the dropdown are positions in this list.
    /// </summary>
    System.Collections.Generic.List<DifficultyModel> difficulties;

    #region Unity lifecycle
    void Start() {
        StartDropdown();
        StartTooltipTrigger();
    }
    #endregion

    #region Start
    void StartDropdown() {
        dropdown
            .onValueChanged
            .AsObservable()
            .Where(_ => ShouldBeActive())
            .Subscribe(DifficultyChanged)
            .AddTo(this);
    }

    void StartTooltipTrigger() {
        tooltipTrigger
            .OnPointerEnter
            .Where(_ => ShouldBeActive())
            .Subscribe(ShowTooltip)
            .AddTo(this);

        tooltipTrigger
            .OnPointerExit
            .Where(_ => ShouldBeActive())
            .Subscribe(HideTooltip)
            .AddTo(this);
    }
    #endregion

    #region Set Up
    public void SetUp(BiomeModel biome, Action<DifficultyModel> callback) {
        this.callback = callback;
        this.biome = biome;
        // Clearing the cache first makes CanBeSeen run again against any state the subclass
        // changed before calling SetUp.
        ResetDifficulties();
        SetUpInitialDifficulty();
        SetUpDropdown();
        RefreshView();
    }

    void ResetDifficulties() {
        difficulties = null;
    }

    void SetUpDifficulties() {
        difficulties = Settings
            .difficulties
            .Where(CanBeSeen)
            .OrderBy(d => d.index)
            .ToList();
    }

    void RefreshView() {
        SetUpModifierText();
    }

    void SetUpInitialDifficulty() {
        // A difficulty kept from an earlier SetUp survives only while it is still pickable;
        // otherwise the subclass supplies a new one.
        if (difficulty == null || !CanPickDifficulty(difficulty)) {
            difficulty = GetInitialDifficulty();
        }
    }
    #endregion

    #region Dropdown
    void SetUpDropdown() {
        dropdown.options = GetDifficulties()
            .Select(d => new TMP_Dropdown.OptionData(GetDisplayNameFor(d)))
            .ToList();
        // Selects the option at the current difficulty's position in the same list that built the
        // options.
        dropdown.value = GetDifficulties().IndexOf(difficulty);
    }

    protected virtual string GetDisplayNameFor(DifficultyModel difficulty) {
        return MetaConditionsService.IsUnlocked(difficulty)
            ? difficulty.GetDisplayName()
            : GetText("GameUI_OrdersPopup_Locked");
    }

    void SetUpModifierText() {
        // Shows only the short description of the last modifier; with no modifiers a fixed text is
        // shown instead.
        modifierText.text = difficulty.modifiers.Length == 0
            ? GetText("WorldUI_FieldPanel_Difficulty_NoModifiers")
            : difficulty.modifiers.Last().shortDesc.Text;
    }

    void DifficultyChanged(int option) {
        // Option 2 picks the third entry of the sorted visible list, which need not be the
        // difficulty with index 2.
        DifficultyChanged(GetDifficulties()[option]);
    }

    void DifficultyChanged(DifficultyModel picked) {
        // Reselecting the current difficulty does nothing, so the save and the callback run only
        // on real changes.
        if (difficulty == picked) {
            return;
        }
        if (!CanPickDifficulty(picked)) {
            PlayFailedClickSound();
            // Restores the previous selection without raising onValueChanged again. It passes the
            // position of the pick within the listed difficulties.
            dropdown.SetValueWithoutNotify(GetDifficulties().IndexOf(GetPickedDifficulty()));
            return;
        }
        SetDifficulty(picked);
    }

    protected void SetDifficulty(DifficultyModel difficulty) {
        // The callback runs last, after the choice is stored, saved and shown; SetUp must have set
        // it beforehand.
        this.difficulty = difficulty;
        SaveDifficultyAsLastPicked(difficulty);
        RefreshView();
        callback(difficulty);
    }
    #endregion

    #region Getters
    public DifficultyModel GetPickedDifficulty() {
        // Before SetUp has set a difficulty, this asks the subclass for its initial one rather
        // than returning null.
        return difficulty ?? GetInitialDifficulty();
    }
    #endregion

    #region Tooltip
    void ShowTooltip(PointerEventData eventData) {
        // Nothing is shown if the tooltip service returns no DifficultyTooltip.
        GetTooltip()?.Show(RectTransform,
                           GetTooltipSettings(),
                           difficulty,
                           biome,
                           ShouldShowSeasonalEffectsOnTooltip());
    }

    void HideTooltip(PointerEventData eventData) {
        GetTooltip()?.Hide(RectTransform);
    }

    DifficultyTooltip GetTooltip() {
        return TooltipsService.Get<DifficultyTooltip>();
    }

    TooltipSettings GetTooltipSettings() {
        // Settings come from an optional override component on the trigger and are null without
        // one.
        return tooltipTrigger.GetComponent<TooltipSettingsOverride>()?.settings;
    }
    #endregion

    #region Support
    protected System.Collections.Generic.List<DifficultyModel> GetDifficulties() {
        if (difficulties == null) {
            SetUpDifficulties();
        }
        return difficulties;
    }

    bool ShouldBeActive() {
        // With activeInDemo false the picker only reacts in full builds; with true, only in demo
        // builds.
        return Build.isDemo == activeInDemo;
    }
    #endregion

    #region Editor
    void EditorSetUp() {
        this.EnsureComponent(ref dropdown, "Dropdown");
        this.EnsureComponent(ref tooltipTrigger, "TooltipTrigger", 1);
        this.EnsureComponent(ref modifierText, "ModifierText");
    }
    #endregion

}

}
