/*
 * A difficulty picker for embarking on a world field in demo builds. SetUp takes the field,
 * computes the field's minimum difficulty and the last demo difficulty, then runs the base SetUp.
 * Visibility, pickability, labels and the initial choice all compare against these bounds. For
 * sealed-biome fields the effective maximum becomes the field minimum. Difficulties below the
 * minimum count as too low, except the last demo one.
 */
using System;
using System.Linq;
using Rendania.Model;
using Rendania.View;
using UnityEngine;

namespace Rendania.WorldMap.UI
{
    public class DemoDifficultyPicker : DifficultyPicker, IEmbarkDifficultyPicker
    {
        private WorldField field;
        private DifficultyModel minDifficulty;
        private DifficultyModel maxDifficulty;

        public void SetUp(WorldField field, Action<DifficultyModel> callback)
        {
            this.field = field;

            // Runs before the base SetUp, because the overrides below read field, minDifficulty
            // and maxDifficulty.
            SetUpMinDifficulty();
            SetUp(field.Biome, callback);
        }

        private void SetUpMinDifficulty()
        {
            minDifficulty = WorldMapService.GetMinDifficultyFor(field);
            maxDifficulty = FindLastDemoDifficulty();
        }

        private DifficultyModel FindLastDemoDifficulty()
        {
            // Last throws if no difficulty is both pickable and in the demo.
            return MB.Settings.difficulties
                .Where(d => d.canBePicked && d.isInDemo)
                .Last();
        }

        protected override bool CanBeSeen(DifficultyModel difficulty)
        {
            return difficulty.canBePicked && IsUnlockedOrNext(difficulty);
        }

        private bool IsUnlockedOrNext(DifficultyModel difficulty)
        {
            // When the effective maximum is above the demo maximum, visibility extends up to it.
            // Otherwise one level past the demo maximum also shows: with a demo maximum at index
            // 3, index 4 is visible but locked.
            if (GetMaxDifficulty().index > maxDifficulty.index)
                return difficulty.index <= GetMaxDifficulty().index;

            return difficulty.index <= maxDifficulty.index + 1;
        }

        private bool IsUnlocked(DifficultyModel difficulty)
        {
            return difficulty.index <= maxDifficulty.index;
        }

        protected override void SaveDifficultyAsLastPicked(DifficultyModel difficulty)
        {
            MetaStateService.Gameplay.lastPickedDifficlty = difficulty.index;
        }

        protected override bool CanPickDifficulty(DifficultyModel model)
        {
            if (model.IsLockedByDemo())
                return false;

            // Once it passes the demo lock, the effective maximum is always pickable, even if it
            // is too low.
            if (model == GetMaxDifficulty())
                return true;

            if (IsTooLow(model))
                return false;

            return IsUnlocked(model);
        }

        protected override string GetDisplayNameFor(DifficultyModel model)
        {
            if (model.IsLockedByDemo())
                return GetText(Texts.LockedInDemo);

            if (model == GetMaxDifficulty())
                return model.GetDisplayName();

            // Labels are checked in a different order from CanPickDifficulty, so a difficulty that
            // is both locked and too low reads as Locked.
            if (!IsUnlocked(model))
                return GetText("GameUI_OrdersPopup_Locked");

            if (IsTooLow(model))
                return GetText("WorldUI_DifficultyPicker_TooFar");

            return model.GetDisplayName();
        }

        private bool IsTooLow(DifficultyModel model)
        {
            // The last demo difficulty is never too low, even when it lies below the field
            // minimum.
            return model.index < minDifficulty.index && model != maxDifficulty;
        }

        protected override DifficultyModel GetInitialDifficulty()
        {
            return GetSavedDifficulty();
        }

        private DifficultyModel GetSavedDifficulty()
        {
            var saved = MB.MetaStateService.Gameplay.lastPickedDifficlty;
            // The saved pick is used only if it is pickable and not too low. Otherwise the first
            // difficulty that is the effective maximum or not too low is chosen; First throws if
            // there is none.
            return GetDifficulties().FirstOrDefault(d => d.index == saved && d.canBePicked && !IsTooLow(d))
                   ?? GetDifficulties()
                       .Where(d => d == GetMaxDifficulty() || !IsTooLow(d))
                       .First();
        }

        protected override bool ShouldShowSeasonalEffectsOnTooltip()
        {
            return true;
        }

        private DifficultyModel GetMaxDifficulty()
        {
            // Sealed biomes pin the effective maximum to the field's minimum difficulty.
            return field.IsSealedBiome() ? minDifficulty : maxDifficulty;
        }
    }
}
