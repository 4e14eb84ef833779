/*
 * Tooltip for a race's resolve bar. Show stores the header and description delegates, fills those
 * texts, sets current, target and threshold resolve and the reputation gain once, then animates in
 * at the target. Afterwards the update registered in Start re-evaluates only the header and
 * description through the delegates, so they follow state changes while the numbers stay as they
 * were at Show.
 */
using Rendania.Model;
using Rendania.Services;
using System;
using TMPro;
using UnityEngine;

namespace Rendania.View.HUD
{
	public class RaceResolveBarTooltip : Tooltip
{
    [SerializeField] TMP_Text headerText;
    [SerializeField] TMP_Text descText;
    [SerializeField] TMP_Text resolve;
    [SerializeField] TMP_Text targetText;
    [SerializeField] TMP_Text gainedReputation;
    [SerializeField] TMP_Text reputationTreshold;

    Func<string> headerSource;
    Func<string> descSource;

    void Start()
    {
        SetUpUpdate(UpdateStaticTexts);
    }

    public void Show(RectTransform target, RaceModel race, Func<string> headerSource, Func<string> descSource)
    {
        this.headerSource = headerSource;
        this.descSource = descSource;

        // Texts are filled before AnimateShow so the tooltip does not animate in showing the
        // previous race's content.
        UpdateStaticTexts();
        SetUpDynamicTexts(race);
        AnimateShow(target);
    }

    void UpdateStaticTexts()
    {
        // Both delegates come from the latest Show call.
        headerText.text = headerSource();
        descText.text = descSource();
    }

    void SetUpDynamicTexts(RaceModel race)
    {
        resolve.text = ResolveService.GetRoundedResolveFor(race.Name).ToString();
        gainedReputation.text = ResolveService.GetReputationGainFor(race.Name).RoundTo(1).ToString();
        reputationTreshold.text = GetMinResolveForReputation(race);
        targetText.text = ResolveService.GetTargetResolveFor(race.Name).ToString();
    }

    string GetMinResolveForReputation(RaceModel race)
    {
        // A dash replaces the threshold while reputation from resolve is blocked, matching the
        // resolve bar, which hides its threshold marker in the same case.
        if (EffectsService.IsReputationFromResolveBlocked())
            return "-";

        return ResolveService.GetMinResolveForReputation(race.Name).ToString();
    }

    #region EDITOR ONLY

    protected override void EditorSetUp()
    {
        base.EditorSetUp();

        this.EnsureComponent(headerText, out headerText, "LabelBG/Header", defaultSiblingIndex: 0);
        this.EnsureComponent(descText, out descText, "StatusTexts/Desc", defaultSiblingIndex: 0);

        this.EnsureComponent(resolve, out resolve, "StatusTexts/CurrentResolve/Status", defaultSiblingIndex: 0);
        this.EnsureComponent(targetText, out targetText, "StatusTexts/TargetResolve/Status", defaultSiblingIndex: 0);
        this.EnsureComponent(gainedReputation, out gainedReputation, "StatusTexts/ReputationGained/Status", defaultSiblingIndex: 0);
        this.EnsureComponent(reputationTreshold, out reputationTreshold, "StatusTexts/ReputationTreshold/Status", defaultSiblingIndex: 0);
    }
    #endregion
}
}
