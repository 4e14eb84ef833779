/*
 * Shows one race's resolve as an image fill whose colour reflects its state, plus a rotated
 * reputation-threshold marker, optional leaving and reputation icons and an optional leaving
 * countdown bar. After SetUp stores the race, SelfUpdate is registered through SetUpUpdate and
 * refreshes all of these from ResolveService, VillagersService and EffectsService. Pointer enter
 * and exit on the tooltip trigger open and close the shared RaceResolveBarTooltip, passing header
 * and description methods rather than strings so the tooltip can re-read them.
 */
using Rendania.Controller;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Services;
using Rendania.View.UI;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD
{
public class RaceResolveBar : GameMB
{
    [Header("Resolve Bar Colors")]
    [SerializeField] Color reputationColor = Color.white;
    [SerializeField] Color defaultColor = Color.white;
    [SerializeField] Color warningColor = Color.white;
    [SerializeField] Color leavingColor = Color.white;

    [Header("Refs")]
    [SerializeField] RectTransform rect;
    [SerializeField] RectTransform reputationBar;
    [SerializeField] TooltipTrigger tooltipTrigger;
    [SerializeField] Image bar;

    [Header("Optional Refs")]
    [SerializeField] private Image leavingProgressBar;
    [SerializeField] GameObject leavingIcon;
    [SerializeField] GameObject reputationIcon;

    ResolveConfig Config => MB.Settings.resolveConfig;
    RaceModel race;
    /// <summary>
    /// Re-queried from ResolveService on every read, already rounded, and not cached.
    /// </summary>
    int Resolve => ResolveService.GetRoundedResolveFor(race.Name);

    public void SetUp(RaceModel race)
    {
        this.race = race;

        // The threshold marker is placed once right away so it is correct before the first update
        // tick.
        UpdateTresholdBars();

        SetUpTrigger();
        SetUpUpdate(SelfUpdate);
    }

    void SetUpTrigger()
    {
        tooltipTrigger.OnPointerEnter.Subscribe(_ => ShowTooltip()).AddTo(this);
        tooltipTrigger.OnPointerExit.Subscribe(_ => HideTooltip()).AddTo(this);
    }

    void SelfUpdate()
    {
        UpdateResolveBar(Resolve);
        UpdateTresholdBars();
        UpdateIcons();
        UpdateLeavingProgress();
    }

    public void UpdateResolveBar(float resolve)
    {
        // Fill is resolve over maxResolve, e.g. 15 of 50 gives 0.3.
        bar.fillAmount = resolve / race.maxResolve;
        bar.color = GetResolveColor();
    }

    Color GetResolveColor()
    {
        // Checks run in priority order: a reputation source gets reputationColor even if it is
        // also leaving, and warningColor needs a rounded resolve below minResolveForWarningColor
        // while the race is not yet leaving.
        if (IsRaceReputationSource())
            return reputationColor;

        if (IsRaceLeaving())
            return leavingColor;

        if (IsCloseToLeaving())
            return warningColor;

        return defaultColor;
    }

    void UpdateIcons()
    {
        if (leavingIcon != null)
            leavingIcon.SetActive(ShouldShowLeavingIcon());

        if (reputationIcon != null)
            reputationIcon.SetActive(IsRaceReputationSource());
    }

    bool ShouldShowLeavingIcon()
    {
        // A race with no villagers never shows the leaving icon, even if ResolveService reports
        // that it will leave or is leaving.
        if (HasNoMembers())
            return false;

        return WillRaceLeave() || IsRaceLeaving();
    }

    void UpdateTresholdBars()
    {
        // The threshold's fraction of maxResolve maps to -90..90 degrees, so a threshold at half
        // of maxResolve gives 0 degrees; Mathf.Lerp clamps the fraction, so values outside the
        // range stop at the ends. The marker is hidden when effects block reputation from resolve.
        reputationBar.parent.localRotation = Quaternion.Euler(new Vector3(0, 0, Mathf.Lerp(-90, 90, ResolveService.GetMinResolveForReputation(race.Name) / race.maxResolve)));
        reputationBar.SetActive(!EffectsService.IsReputationFromResolveBlocked());
    }

    void ShowTooltip()
    {
        TooltipsService.Get<RaceResolveBarTooltip>().Show(tooltipTrigger.GetRectTransform(), race, GetTooltipHeader, GetTooltipDesc);
    }

    void HideTooltip()
    {
        TooltipsService.Get<RaceResolveBarTooltip>().ForceHide();
    }

    string GetTooltipHeader()
    {
        if (IsRaceLeaving())
            return GetText("GameUI_RaceResolveBarTooltip_Header_Leaving", race.pluralName.Text);

        if (IsRaceReputationSource())
            return GetText("GameUI_RaceResolveBarTooltip_Header_Reputation", race.pluralName.Text);

        return GetText("GameUI_RaceResolveBarTooltip_Header_Neutral", race.pluralName.Text);
    }

    string GetTooltipDesc()
    {
        // With no members the description is a plain dash, checked ahead of every other case.
        if (HasNoMembers())
            return "-";

        if (IsRaceLeaving())
            return GetText("GameUI_RaceResolveBarTooltip_Description_LeavingProgress", ResolveService.GetLeavingTimeLeft(race.Name).CeilToInt(), race.displayName);

        // The reputation change is multiplied by 60 and formatted with two decimals, so 0.05 shows
        // as 3.00.
        if (IsRaceReputationSource())
            return GetText("GameUI_RaceResolveBarTooltip_Description_Reputation", (ResolveService.GetDisplayableReputationChange(race.Name) * 60).ToString("0.00"));

        return GetText("GameUI_RaceResolveBarTooltip_Description_Neutral");
    }

    bool IsRaceLeaving()
    {
        return ResolveService.IsRaceLeaving(race.Name);
    }

    bool WillRaceLeave()
    {
        return ResolveService.WillRaceLeave(race.Name);
    }

    bool IsRaceReputationSource()
    {
        return ResolveService.IsRaceReputationSource(race.Name);
    }

    bool IsCloseToLeaving()
    {
        return !IsRaceLeaving() && Resolve < Config.minResolveForWarningColor;
    }

    void UpdateLeavingProgress()
    {
        // leavingProgressBar is optional, so prefabs without it skip this step.
        if (leavingProgressBar == null)
            return;

        // The bar drains as leaving progresses, e.g. progress 0.25 gives a fill of 0.75, and it is
        // visible only while the race has members and is leaving.
        leavingProgressBar.fillAmount = 1 - GetLeavingProgress();
        leavingProgressBar.SetActive(!HasNoMembers() && IsRaceLeaving());
    }

    float GetLeavingProgress()
    {
        return ResolveService.GetLeavingProgress(race.Name);
    }

    bool HasNoMembers()
    {
        return VillagersService.GetRaceAmount(race.Name) == 0;
    }

    #region EDITOR ONLY
    void EditorSetUp()
    {
        this.EnsureComponent(rect, out rect, null, 0);

        this.EnsureComponent(reputationBar, out reputationBar, "ReputationBar", defaultSiblingIndex: 0);
        EnsureComponent(leavingIcon, out leavingIcon, "LeavingIcon", 0);
        EnsureComponent(reputationIcon, out reputationIcon, "ReputationIcon", 0);
        this.EnsureComponent(bar, out bar, "Fill", defaultSiblingIndex: 0);
        this.EnsureComponent(leavingProgressBar, out leavingProgressBar, "LeavingProgressBar", defaultSiblingIndex: 0);
        this.EnsureComponent(tooltipTrigger, out tooltipTrigger, null, 0);
        EnsureComponent(leavingIcon, out leavingIcon, "LeavingIcon", 0);
    }
    #endregion
}
}
