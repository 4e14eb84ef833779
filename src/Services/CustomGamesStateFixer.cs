/*
 * Repairs a loaded custom games state against the current settings. It pads or trims the layout
 * list to a fixed count. Then, for each non-null layout, it drops unknown modifiers, seasonal
 * effects and embark effects, resets an invalid difficulty or biome, clamps option indices to
 * their config arrays and rebuilds embark goods from the configured list. If any step throws, the
 * exception is logged and a fresh empty state is repaired the same way and returned instead.
 */
using System;
using System.Linq;
using Rendania.Model;
using Rendania.Model.Configs.CustomGame;
using Rendania.Model.State.CustomGames;
using UnityEngine;

namespace Rendania.Services
{
    public class CustomGamesStateFixer : Serviceable
    {
        private readonly CustomGamesState state;

        private CustomGameConfig Config => Settings.customGameConfig;

        public CustomGamesStateFixer(CustomGamesState state)
        {
            this.state = state;
        }

        public CustomGamesState Fix()
        {
            try
            {
                FixLayoutsAmount();
                foreach (var layout in state.layouts)
                    if (layout != null)
                        FixLayout(layout);
            }
            catch (Exception e)
            {
                Log.Exception(e);
                Log.Error("Failed to fix custom games state!");
                // The original state is abandoned here, so the returned object can differ from the
                // one passed in. That is why callers assign the result of Fix.
                return new CustomGamesStateFixer(new CustomGamesState()).Fix();
            }

            return state;
        }

        private void FixLayoutsAmount()
        {
            // This loop adds at most LayoutsAmount layouts and stops adding once the count reaches
            // it. For example, with a limit of 3 and 1 stored layout, two layouts are appended.
            for (int i = 0; i < CustomGamesState.LayoutsAmount; i++)
                if (state.layouts.Count < CustomGamesState.LayoutsAmount)
                    state.layouts.Add(new CustomGameLayout());
            // Trims from the end. For example, 5 layouts with a limit of 3 removes index 4 and
            // then index 3, keeping the first three.
            for (int i = state.layouts.Count; i > CustomGamesState.LayoutsAmount; i--)
                state.layouts.RemoveAt(i - 1);
        }

        private void FixLayout(CustomGameLayout layout)
        {
            FixDifficulty(layout);
            FixModifiers(layout);
            FixSeasonalEffects(layout);
            FixReputation(layout);
            FixSeasonsDuration(layout);
            FixBlight(layout);
            FixBiome(layout);
            FixGoods(layout);
            FixEffects(layout);
        }

        private void FixSeasonalEffects(CustomGameLayout layout)
        {
            if (layout.seasonalEffects == null)
                return;

            layout.seasonalEffects = layout.seasonalEffects
                .Where(se => Settings.ContainsSeasonalEffect(se.name)
                             && Settings.GetSeasonalEffect(se.name)
                                 .IsInCustomMode
                )
                .ToList();
        }

        private void FixModifiers(CustomGameLayout layout)
        {
            // Keeps only the modifier names that Settings recognises as effects.
            layout.modifiers = layout.modifiers.Where(Settings.ContainsEffect)
                .ToList();
        }

        private void FixDifficulty(CustomGameLayout layout)
        {
            // Falls back to index 0 when no difficulty matches both the stored index and custom
            // game availability.
            if (
                Settings.difficulties.FirstOrDefault(d => d.index == layout.difficultyIndex && d.isInCustomGame
                ) == null
            )
                layout.difficultyIndex = 0;
        }

        private void FixReputation(CustomGameLayout layout)
        {
            // Clamping keeps each index inside its options array. For example, with 5 options,
            // index 7 becomes 4 and -1 becomes 0.
            layout.reputationIndex = Mathf.Clamp(layout.reputationIndex, 0, Config.reputationOptions.Length - 1);
            layout.reputationPenaltyIndex = Mathf.Clamp(layout.reputationPenaltyIndex, 0, Config.reputationPenaltyOptions.Length - 1);
            layout.reputationPenaltyRateIndex = Mathf.Clamp(layout.reputationPenaltyRateIndex, 0, Config.reputationPenaltyRateOptions.Length - 1);
        }

        private void FixSeasonsDuration(CustomGameLayout layout)
        {
            layout.drizzleDurationIndex = Mathf.Clamp(layout.drizzleDurationIndex, 0, Config.drizzleDurationOptions.Length - 1);
            layout.clearanceDurationIndex = Mathf.Clamp(layout.clearanceDurationIndex, 0, Config.clearanceDurationOptions.Length - 1);
            layout.stormDurationIndex = Mathf.Clamp(layout.stormDurationIndex, 0, Config.stormDurationOptions.Length - 1);
        }
        
        private void FixBlight(CustomGameLayout layout)
        {
            layout.blightFootprintIndex = Mathf.Clamp(layout.blightFootprintIndex, 0, Config.blightFootprintOptions.Length - 1);
            layout.blightCorruptionIndex = Mathf.Clamp(layout.blightCorruptionIndex, 0, Config.corruptionOptions.Length - 1);
        }

        private void FixBiome(CustomGameLayout layout)
        {
            if (layout.biome.IsNone() || !Settings.ContainsBiome(layout.biome))
                layout.biome = Settings.defaultBiome.Name;
        }

        private void FixGoods(CustomGameLayout layout)
        {
            // Builds a name-to-amount lookup of the stored goods. ToDictionary throws on a
            // duplicate name, and that exception is caught in Fix.
            var goods = layout.embarkGoods.ToDictionary(g => g.name, g => g.amount);
            // The result follows the config order and holds only the configured goods. Stored
            // amounts are kept by name, a name with no stored amount gets whatever GetSafe returns
            // for a missing key, and goods that are no longer configured are dropped.
            layout.embarkGoods = Config.embarkGoods.Select(g => new Good(g.Name, goods.GetSafe(g.Name))).ToList();
        }

        private void FixEffects(CustomGameLayout layout)
        {
            // Keeps only the embark effects found in the meta content's embark effect collection.
            layout.embarkEffects = layout.embarkEffects.Where(e => MetaStateService.Content.embarkEffects.Contains(e)).ToList();
        }
    }
}
