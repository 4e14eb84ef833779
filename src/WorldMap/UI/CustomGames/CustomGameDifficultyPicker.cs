/*
 * Limits the shared difficulty picker to difficulties flagged for custom games and saves the last
 * pick as an index in gameplay meta state. It also lets a saved layout set the difficulty by
 * index, and its tooltips never show seasonal effects.
 */
using System.Linq;
using Rendania.Model;

namespace Rendania.WorldMap.UI.CustomGames
{
    public class CustomGameDifficultyPicker : DifficultyPicker
    {
        protected override bool CanBeSeen(DifficultyModel difficulty)
            => difficulty.isInCustomGame;

        protected override void SaveDifficultyAsLastPicked(DifficultyModel difficulty)
            => MetaStateService.Gameplay.lastPickedDifficlty = difficulty.index;

        protected override bool CanPickDifficulty(DifficultyModel difficulty)
            => difficulty.isInCustomGame;

        protected override DifficultyModel GetInitialDifficulty()
        {
            int saved = MetaStateService.Gameplay.lastPickedDifficlty;
            // Falls back to the first listed difficulty when the saved index matches nothing or
            // that difficulty cannot be picked; First throws if the list is empty.
            return GetDifficulties().FirstOrDefault(d => d.index == saved && d.canBePicked)
                ?? GetDifficulties().First();
        }

        public void SetLayout(int difficultyIndex)
            => SetDifficulty(GetDifficulties().First(d => d.index == difficultyIndex));

        protected override bool ShouldShowSeasonalEffectsOnTooltip() => false;
    }
}
