/*
 * A difficulty picker for the daily challenge. It shows a difficulty only when that difficulty can
 * be picked and the one below it is unlocked. It records each pick as the last-picked index in
 * meta state and starts from that saved index.
 */
using System.Linq;
using Rendania.Model;

namespace Rendania.WorldMap.UI
{
    public class DailyDifficultyPicker : DifficultyPicker
    {
        protected override bool CanBeSeen(DifficultyModel difficulty)
        {
            return difficulty.canBePicked
                   && MetaConditionsService.IsDifficultyUnlocked(difficulty.index - 1);
        }

        protected override void SaveDifficultyAsLastPicked(DifficultyModel model)
        {
            MetaStateService.Gameplay.lastPickedDifficlty = model.index;
        }

        protected override bool CanPickDifficulty(DifficultyModel model)
        {
            return MB.MetaConditionsService.IsUnlocked(model);
        }

        protected override DifficultyModel GetInitialDifficulty()
        {
            var saved = MB.MetaStateService.Gameplay.lastPickedDifficlty;
            // When the saved index no longer matches a pickable difficulty, it falls back to the
            // first one.
            return GetDifficulties().FirstOrDefault(d => d.index == saved && d.canBePicked)
                   ?? GetDifficulties().First();
        }

        protected override bool ShouldShowSeasonalEffectsOnTooltip()
        {
            return false;
        }
    }
}
