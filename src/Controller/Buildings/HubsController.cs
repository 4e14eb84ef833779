/*
 * Once a second, this re-evaluates which houses are in hearth range and the hub tier of every
 * hearth. A hearth's tier starts capped at the highest tier unlocked by meta perks. Population,
 * institution and decoration checks then lower that cap in turn, and an unlit hearth gets no tier.
 * When the stored hubIndex changes, the effect of each tier crossed is applied or removed one at a
 * time, and a level-up or level-down event is raised. A house whose in-range status flips loses
 * all its residents. A removed hearth drops to no tier.
 */
using Rendania.Buildings;
using Rendania.Model;
using Rendania.Model.Effects;
using Rendania.Model.Meta;
using Rendania.Services;
using Rendania.Services.Meta;
using UniRx;

namespace Rendania.Controller.Buildings
{
public class HubsController : GameMB
{
    protected override float SlowUpdateInterval => 1f;

    private void Start()
    {
        CallWhenGameReady(SetUp);
    }

    private void SetUp()
    {
        PrepareForEvents();
        SetUpSlowUpdate(SlowUpdate);
    }

    private void PrepareForEvents()
    {
        // Passing null sets the target index to -1, which removes every tier effect the removed
        // hearth had added.
        GameBlackboardService.HearthRemoved
            .Subscribe(h => UpdateHubsTier(h, null))
            .AddTo(this);

        GameBlackboardService.HouseFinished
            .Subscribe(UpdateHouseRangeStatus)
            .AddTo(this);
    }

    private void SlowUpdate()
    {
        UpdateHearthsRange();
        UpdateHubs();
    }

    private void UpdateHearthsRange()
    {
        foreach (var house in BuildingsService.Houses.Values)
        {
            UpdateHouseRangeStatus(house);
        }
    }

    /// <summary>
    /// Runs for every house on each slow update and also for each house as soon as it is finished.
    /// </summary>
    private static void UpdateHouseRangeStatus(House house)
    {
        var inHearthRange = HousingService.IsInHearthRange(house);
        if (house.state.inHearthRange != inHearthRange)
        {
            // Walks from the last index down, so if Leave removes the resident from this same
            // list, no entry is skipped.
            for (var i = house.state.residents.Count - 1; i >= 0; i--)
            {
                house.Leave(house.state.residents[i]);
            }
        }

        house.state.inHearthRange = inHearthRange;
    }

    private void UpdateHubs()
    {
        foreach (var hearth in BuildingsService.Hearths.Values)
        {
            UpdateHubsTier(hearth, GetHubTierFor(hearth));
        }
    }

    /// <summary>
    /// The index -1 means no tier. Example: going from hubIndex 0 to target 2 applies the effects
    /// of tiers 1 and 2. Dropping from 2 to -1 removes the effects of tiers 2, 1 and 0.
    /// </summary>
    private void UpdateHubsTier(Hearth hearth, HubTier best)
    {
        var targetIndex = best == null ? -1 : best.index;
        if (hearth.state.hubIndex > targetIndex)
        {
            RemoveEffects(hearth.state.hubIndex, targetIndex);
            hearth.state.hubIndex = targetIndex;

            GameBlackboardService.OnHubLeveledDown.OnNext(hearth);
        }
        else if (hearth.state.hubIndex < targetIndex)
        {
            AddEffects(hearth.state.hubIndex, targetIndex);
            hearth.state.hubIndex = targetIndex;

            GameBlackboardService.OnHubLeveledUp.OnNext(hearth);
        }
    }

    private void RemoveEffects(int currentIndex, int targetIndex)
    {
        for (int i = currentIndex; i > targetIndex; i--)
        {
            // Effects are applied with the None context and id 0, and removed with the same
            // arguments, so each apply has a matching remove.
            MB.Settings.hubsTiers[i].effect.Remove(EffectContextType.None, 0);
        }
    }

    private void AddEffects(int currentIndex, int targetIndex)
    {
        for (int i = currentIndex + 1; i <= targetIndex; i++)
        {
            MB.Settings.hubsTiers[i].effect.Apply(EffectContextType.None, 0);
        }
    }

    private HubTier GetHubTierFor(Hearth hearth)
    {
        if (!hearth.IsFireOn())
            return null;

        // With N hubs unlocked, the cap is index N-1. Example: 3 unlocked gives a cap of tier
        // index 2.
        var best = GetLastTier();
        // Each check only searches downward from the tier the previous check chose. Example: with
        // a cap of 3, where population qualifies for tier 2 and institutions only for tier 1, the
        // result is at most tier 1.
        best = GetTierForPopulation(best, hearth);
        best = GetTierForInstitutions(best, hearth);
        best = GetTierForDecorations(best, hearth);

        return best;
    }

    private HubTier GetLastTier()
    {
        return MB.Settings.hubsTiers[MB.MetaPerksService.GetUnlockedHubs() - 1];
    }

    private HubTier GetTierForPopulation(HubTier currentBest, Hearth hearth)
    {
        if (currentBest == null)
            return null;

        var population = CountPopulationFor(hearth);
        for (int i = currentBest.index; i >= 0; i--)
        {
            if (population >= MB.Settings.hubsTiers[i].minPopulation)
                return MB.Settings.hubsTiers[i];
        }

        return null;
    }

    /// <summary>
    /// Counts residents, not houses, across all houses in this hearth's range.
    /// </summary>
    private int CountPopulationFor(Hearth hearth)
    {
        var result = 0;
        foreach (var house in BuildingsService.Houses.Values)
        {
            if (hearth.IsInRange(house))
            {
                result += house.state.residents.Count;
            }
        }

        return result;
    }

    private HubTier GetTierForInstitutions(HubTier currentBest, Hearth hearth)
    {
        if (currentBest == null)
            return null;

        var institutions = CountInstitutionsFor(hearth);
        for (int i = currentBest.index; i >= 0; i--)
        {
            if (institutions >= MB.Settings.hubsTiers[i].minInstitutions)
                return MB.Settings.hubsTiers[i];
        }

        return null;
    }

    private int CountInstitutionsFor(Hearth hearth)
    {
        var result = 0;
        foreach (var institution in BuildingsService.Institutions.Values)
        {
            if (hearth.IsInRange(institution))
            {
                result++;
            }
        }

        return result;
    }

    private HubTier GetTierForDecorations(HubTier currentBest, Hearth hearth)
    {
        if (currentBest == null)
            return null;

        for (int i = currentBest.index; i >= 0; i--)
        {
            if (HaveEnoughDeocrationsFor(hearth, MB.Settings.hubsTiers[i]))
                return MB.Settings.hubsTiers[i];
        }

        return null;
    }

    /// <summary>
    /// Every decoration requirement of the tier must be met, so a tier with no requirements always
    /// passes.
    /// </summary>
    private bool HaveEnoughDeocrationsFor(Hearth hearth, HubTier hub)
    {
        foreach (var req in hub.decorations)
        {
            if (CountDecorationsFor(hearth, req.tier) < req.amount)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Sums decorationScore, not building count, over in-range decorations of exactly this tier.
    /// Example: two decorations scoring 3 each give 6, which meets an amount of 5.
    /// </summary>
    private int CountDecorationsFor(Hearth hearth, DecorationTier tier)
    {
        var total = 0;
        foreach (var decoration in BuildingsService.Decorations.Values)
        {
            if (decoration.model.hasDecorationTier
                && decoration.model.tier == tier
                && hearth.IsInRange(decoration))
            {
                total += decoration.model.decorationScore;
            }
        }

        return total;
    }
}
}
