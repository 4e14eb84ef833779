/*
 * Limits embark difficulty choices for a world field by the field's minimum difficulty and the
 * highest unlocked difficulty, and saves the pick to meta state. SetUp computes both bounds before
 * the base SetUp runs, since visibility, pickability and the initial choice all read them.
 */
using System;
using System.Linq;
using Rendania;
using Rendania.Model;
using TMPro;

namespace Rendania.WorldMap.UI {

public class EmbarkDifficultyPicker : DifficultyPicker, IEmbarkDifficultyPicker {

    WorldField field;
    DifficultyModel minDifficulty;
    DifficultyModel maxUnlockedDifficulty;

    public void SetUp(WorldField field, Action<DifficultyModel> callback) {
        this.field = field;
        SetUpMinDifficulty();
        SetUp(field.Biome, callback);
    }

    void SetUpMinDifficulty() {
        minDifficulty = WorldMapService.GetMinDifficultyFor(field);
        maxUnlockedDifficulty = MetaConditionsService.GetMaxUnlockedDifficulty();
    }

    protected override bool CanBeSeen(DifficultyModel difficulty) {
        return difficulty.canBePicked && IsUnlockedOrNext(difficulty);
    }

    bool IsUnlockedOrNext(DifficultyModel difficulty) {
        // Shows one level past the unlocked maximum as a locked option: with max unlocked 2,
        // indices up to 3 appear, unless a sealed biome's minimum of, say, 5 lies beyond, in which
        // case indices up to 5 appear.
        if (GetMaxDifficulty().index > maxUnlockedDifficulty.index) {
            return difficulty.index <= GetMaxDifficulty().index;
        }
        return difficulty.index <= maxUnlockedDifficulty.index + 1;
    }

    bool IsUnlocked(DifficultyModel difficulty) {
        return difficulty.index <= maxUnlockedDifficulty.index;
    }

    protected override void SaveDifficultyAsLastPicked(DifficultyModel difficulty) {
        MetaStateService.Gameplay.lastPickedDifficlty = difficulty.index;
    }

    protected override bool CanPickDifficulty(DifficultyModel model) {
        if (model.IsLockedByDemo()) {
            return false;
        }
        // The maximum is checked before the too-low and unlock checks, so in a sealed biome whose
        // minimum exceeds the unlocked level that minimum is the only pickable choice.
        if (model == GetMaxDifficulty()) {
            return true;
        }
        if (IsTooLow(model)) {
            return false;
        }
        return IsUnlocked(model);
    }

    protected override string GetDisplayNameFor(DifficultyModel model) {
        if (model.IsLockedByDemo()) {
            return GetText(Rendania.Texts.LockedInDemo);
        }
        if (model == GetMaxDifficulty()) {
            return model.GetDisplayName();
        }
        if (!IsUnlocked(model)) {
            return GetText("GameUI_OrdersPopup_Locked");
        }
        // Locked is checked before too low, so an option failing both reads as locked.
        if (IsTooLow(model)) {
            return GetText("WorldUI_DifficultyPicker_TooFar");
        }
        return model.GetDisplayName();
    }

    bool IsTooLow(DifficultyModel model) {
        return model.index < minDifficulty.index;
    }

    protected override DifficultyModel GetInitialDifficulty() {
        return GetSavedDifficulty();
    }

    DifficultyModel GetSavedDifficulty() {
        var saved = MetaStateService.Gameplay.lastPickedDifficlty;
        // Takes the saved index if it can be picked and is not too low, else the first visible
        // difficulty that is either the maximum or not too low.
        return GetDifficulties()
                   .FirstOrDefault(d => d.index == saved && d.canBePicked && !IsTooLow(d))
               ?? GetDifficulties()
                   .Where(d => d == GetMaxDifficulty() || !IsTooLow(d))
                   .First();
    }

    protected override bool ShouldShowSeasonalEffectsOnTooltip() {
        return true;
    }

    DifficultyModel GetMaxDifficulty() {
        // Outside the sealed biome the cap is the unlocked maximum; inside it, the cap is the
        // field's minimum.
        if (!field.IsSealedBiome()) {
            return maxUnlockedDifficulty;
        }
        return minDifficulty;
    }

}

}
