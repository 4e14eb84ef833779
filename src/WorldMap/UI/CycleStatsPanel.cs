/*
 * Fills six stat labels for the current world cycle each time the panel is enabled. The values are
 * read from the cycle state at that moment. Lost games and spent seal fragments are derived by
 * subtraction. Positive and negative modifier totals come from resolving each finished modifier
 * through settings and splitting them by the sign of its effect. Because SetUp is private and runs
 * only from OnEnable, the labels stay as they were until the panel is enabled again.
 */
using System.Linq;
using Rendania.Model;
using Rendania.Services;
using TMPro;
using UnityEngine;

namespace Rendania.WorldMap.UI
{
    public class CycleStatsPanel : WorldMB
    {
        [SerializeField] private TMP_Text gamesWon;
        [SerializeField] private TMP_Text gamesLost;
        [SerializeField] private TMP_Text totalSealFragments;
        [SerializeField] private TMP_Text spentSealFragments;
        [SerializeField] private TMP_Text positiveModifiers;
        [SerializeField] private TMP_Text negativeModifiers;

        /// <summary>
        /// Read on every access rather than cached, so each refresh sees the cycle state current at
        /// that time.
        /// </summary>
        private CycleState Cycle => MB.WorldStateService.Cycle;

        private void OnEnable() => SetUp();

        private void SetUp() => SetUpTexts();
        private void SetUpTexts()
        {
            gamesWon.text = GetGamesWonInCycle().ToString();
            gamesLost.text = GetGamesLostInCycle().ToString();
            totalSealFragments.text = GetTotalSealFragments().ToString();
            spentSealFragments.text = GetSpentSealFragments().ToString();
            positiveModifiers.text = GetPositiveModifiers().ToString();
            negativeModifiers.text = GetNegativeModifiers().ToString();
        }

        private int GetGamesWonInCycle() => Cycle.gamesWonInCycle;

        /// <summary>
        /// Clamped at zero so a won count above the played count cannot show a negative number;
        /// played 5, won 3 gives 2, while played 2, won 3 gives 0.
        /// </summary>
        private int GetGamesLostInCycle() => Mathf.Max(0, Cycle.gamesPlayedInCycle - Cycle.gamesWonInCycle);

        private int GetTotalSealFragments() => Cycle.totalSealFragments;

        /// <summary>
        /// Total minus what is still held; a total of 12 with 4 left gives 8 spent. This value is
        /// not clamped.
        /// </summary>
        private int GetSpentSealFragments() => Cycle.totalSealFragments - Cycle.sealFragments;

        /// <summary>
        /// Each finished entry is looked up separately, so a repeated name is counted once per
        /// occurrence; this count plus the negative count equals the length of finishedModifiers.
        /// </summary>
        private int GetPositiveModifiers() => Cycle.finishedModifiers
            .Select(MB.Settings.GetModifier)
            .Count(m => m.effect.IsPositive);

        private int GetNegativeModifiers() => Cycle.finishedModifiers
            .Select(MB.Settings.GetModifier)
            .Count(m => !m.effect.IsPositive);

        /// <summary>
        /// Binds the serialized labels to the Value child under each stat's Content entry.
        /// </summary>
        private void EditorSetUp()
        {
            this.EnsureComponent(gamesWon, out gamesWon, "Content/GamesWon/Value");
            this.EnsureComponent(gamesLost, out gamesLost, "Content/GamesLost/Value");
            this.EnsureComponent(totalSealFragments, out totalSealFragments, "Content/TotalSealFragments/Value");
            this.EnsureComponent(spentSealFragments, out spentSealFragments, "Content/SpentSealFragments/Value");
            this.EnsureComponent(positiveModifiers, out positiveModifiers, "Content/PositiveModifiers/Value");
            this.EnsureComponent(negativeModifiers, out negativeModifiers, "Content/NegativeModifiers/Value");
        }
    }
}
