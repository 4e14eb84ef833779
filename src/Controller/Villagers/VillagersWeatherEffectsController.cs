/*
 * Keeps the current season's conditional effects on villagers in line with how many needs they
 * have fulfilled. A slow update re-checks every villager against every active effect, applying or
 * removing its perk and status icon. A season change, a hostility level change or a minimum
 * hostility change for seasonal effects clears all weather perks and then re-checks at once. Once
 * the game is ready, RestoreStatus shows the icons again for effects villagers already carry,
 * without applying them again.
 */
using Rendania.Characters.Villagers;
using Rendania.Model;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace Rendania.Controller.Villagers
{
    public class VillagersWeatherEffectsController : GameMB
    {
        void Start()
        {
            CallWhenGameReady(SetUp);
            SetUpSlowUpdate(SlowUpdate, false);
        }

        void SetUp()
        {
            CalendarService.OnSeasonChanged
                .Subscribe(_ => RefreshEffects())
                .AddTo(this);
            HostilityService.Level
                .SkipLatestValueOnSubscribe()
                .Subscribe(_ => RefreshEffects())
                .AddTo(this);
            EffectsService.OnSeasonalEffectsMinHostilityChanged
                .Subscribe(_ => RefreshEffects())
                .AddTo(this);
            RestoreStatus();
        }

        void RefreshEffects()
        {
            ClearAllWeatherEffects();
            SlowUpdate();
        }

        void ClearAllWeatherEffects()
        {
            foreach (var villager in VillagersService.Villagers.Values)
                ClearEffectsFor(villager);
        }

        void ClearEffectsFor(Villager villager)
        {
            // Removes each recorded weather perk by name before clearing the list, so the perks
            // and the recorded names are emptied together.
            foreach (var effect in villager.state.perks.weatherPerks)
                MB.Settings.GetVillagerPerk(effect).Remove(villager);
            villager.state.perks.weatherPerks.Clear();
            // Hides both the status icon for a positive effect and the one for a negative effect.
            villager.view.HideStatus(true);
            villager.view.HideStatus(false);
        }

        void SlowUpdate()
        {
            foreach (var conditionalEffect in HostilityService.CurrentConditionalEffects)
            {
                if (!IsEffectActive(conditionalEffect))
                    continue;
                foreach (var villager in VillagersService.Villagers.Values)
                    EvalulateEffectFor(villager, conditionalEffect);
            }
        }

        void EvalulateEffectFor(Villager villager, ConditionalSeasonalEffectModel conditionalEffect)
        {
            // Removes the effect when the villager has it but no longer qualifies, and applies it
            // when the villager qualifies but lacks it. In every other case it does nothing.
            if (IsAffected(villager, conditionalEffect) && !ShouldBeAffected(villager, conditionalEffect))
            {
                Remove(villager, conditionalEffect);
                return;
            }

            if (!IsAffected(villager, conditionalEffect) && ShouldBeAffected(villager, conditionalEffect))
                Apply(villager, conditionalEffect);
        }

        bool ShouldBeAffected(Villager villager, ConditionalSeasonalEffectModel conditionalEffect)
        {
            if (!conditionalEffect.races.Contains(villager.raceModel))
                return false;

            // In all-met mode the effect applies only if every condition holds; otherwise it
            // applies when at least one fails. For example, with two conditions and one of them
            // met, all-met mode does not apply it and the other mode does.
            if (conditionalEffect.applyWhenAllCondtionsMet)
                return MeetsAllConditions(villager, conditionalEffect);
            else
                return NotAllConditionsAreMeet(villager, conditionalEffect);
        }

        bool MeetsAllConditions(Villager villager, ConditionalSeasonalEffectModel effect)
        {
            foreach (var condition in effect.conditions)
                if (IsConditionNotMet(villager, condition))
                    return false;

            return true;
        }

        bool NotAllConditionsAreMeet(Villager villager, ConditionalSeasonalEffectModel effect)
        {
            foreach (var condition in effect.conditions)
                if (IsConditionNotMet(villager, condition))
                    return true;

            return false;
        }

        private static bool IsConditionNotMet(Villager villager, NeedCategoryCondition condition)
        {
            // A condition on a need category the race does not have counts as met, so it never
            // blocks all-met mode and never triggers the other mode.
            if (!villager.raceModel.HaveNeedFromCategory(condition.category))
                return false;

            // Not met when fewer needs in the category are fulfilled than required, for example 1
            // fulfilled against an amount of 2.
            return villager.needsBrain.CountFulfilledNeeds(condition.category) < condition.amount;
        }

        bool IsAffected(Villager villager, ConditionalSeasonalEffectModel conditionalEffect) => villager.IsAffectedBy(conditionalEffect);

        void Apply(Villager villager, ConditionalSeasonalEffectModel conditionalEffect)
        {
            conditionalEffect.villagerEffect.Apply(villager);
            // The perk name is recorded so ClearEffectsFor can later find and remove it.
            villager.state.perks.weatherPerks.Add(conditionalEffect.villagerEffect.Name);
            villager.view.ShowStatus(conditionalEffect.villagerEffect.Icon, conditionalEffect.isPositive);
        }

        void Remove(Villager villager, ConditionalSeasonalEffectModel conditionalEffect)
        {
            conditionalEffect.villagerEffect.Remove(villager);
            villager.state.perks.weatherPerks.Remove(conditionalEffect.villagerEffect.Name);
            villager.view.HideStatus(conditionalEffect.isPositive);
        }

        void RestoreStatus()
        {
            foreach (var conditionalEffect in HostilityService.CurrentConditionalEffects)
            {
                if (!IsEffectActive(conditionalEffect))
                    continue;

                foreach (var villager in VillagersService.Villagers.Values)
                    if (villager.IsAffectedBy(conditionalEffect))
                        villager.view.ShowStatus(conditionalEffect.villagerEffect.Icon, conditionalEffect.villagerEffect.isPositive);
            }
        }

        /// <summary>
        /// An effect counts only during the season it names, and this check is the same for slow
        /// updates and restoring.
        /// </summary>
        bool IsEffectActive(ConditionalSeasonalEffectModel conditionalEffect) => conditionalEffect.season == CalendarService.Season;
    }
}
