/*
 * In the editor, for a freshly generated game that was not loaded, tallies glades per danger level
 * and the springs that sit on glades. Springs are tallied both per level and per water type, and
 * the results are logged as one report. The three dictionaries are filled by TestGlades before the
 * Get helpers read them. Each helper returns 0 for a key that was never tallied.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Buildings;
using Rendania.MapObjects;
using Rendania.Model;
using UnityEngine;

namespace Rendania.Glades.Controller
{
    /// <summary>
    /// Used for testing purposes only, when a game was started in the editor during world gen. Can be removed without any harm.
    /// </summary>
    public class GladesTestController : GameMB
    {
        private void Start()
        {
            CallWhenGameReady(TestGlades);
        }

        private void TestGlades()
        {
            if (!Application.isEditor)
                return;

            if (GameController.WasLoaded)
                return;

            foreach (var gladeState in GladesService.Glades)
                glades.Change(gladeState.dangerLevel);

            // An inner dictionary is created for every water type in Settings before the spring
            // loop. The springs[spring.Model.water] lookup needs that entry, and a water type
            // missing from Settings.Waters would make it throw.
            foreach (var water in Settings.Waters)
                springs.Add(water, new Dictionary<DangerLevel, int>());

            foreach (var spring in SpringsService.Springs.Values)
            {
                // Springs on fields outside any glade are left out of every count.
                if (!GladesService.IsGlade(spring.Field))
                    continue;

                var level = GladesService.GetDangerLevel(GladesService.GetGlade(spring.Field));
                springsPerLevel.Change(level);
                springs[spring.Model.water].Change(level);
            }

            Log.Info($"[GEN TEST] {GetHeaderTest()}{GetGlobalTest()}{GetSpringsTest()}{GetSummaryTest()}");
        }

        private object GetHeaderTest()
        {
            return $"Test performed on {Biome.Name} {StateService.Conditions.mapName} with seed {StateService.Conditions.seed}.";
        }

        private string GetGlobalTest()
        {
            return $"\nThere are {glades.Values.Sum()} glades {SpringsService.Springs.Count} springs.";
        }

        private string GetSpringsTest()
        {
            // Each water line already starts with a newline, so the lines are joined with no
            // separator.
            return string.Join("", Settings.Waters.Select(GetTextFor));
        }

        private string GetTextFor(WaterModel model)
        {
            return
                $"\n{model.Name} can be found on {GetSpringsAmountFor(model, DangerLevel.None)} Regular glades, {GetSpringsAmountFor(model, DangerLevel.Dangerous)} Dangerous glades and {GetSpringsAmountFor(model, DangerLevel.Forbidden)} Forbidden glades.";
        }

        private string GetSummaryTest()
        {
            return
                $"\nOverall {GetChanceFor(DangerLevel.None)} Regular, {GetChanceFor(DangerLevel.Dangerous)} Dangerous, {GetChanceFor(DangerLevel.Forbidden)} Forbidden have springs on them.";
        }

        private string GetChanceFor(DangerLevel level)
        {
            // The result is 100 times springs on that level divided by glades on that level. For
            // example, 3 springs on 12 Dangerous glades give 25. A level with no glades yields 0
            // and avoids dividing by zero.
            return (100 * (GetGladesAmountFor(level) > 0 ? ((float)GetSpringsPerLevelFor(level) / GetGladesAmountFor(level)) : 0f))
                .ToPercText(1);
        }

        private int GetSpringsAmountFor(WaterModel model, DangerLevel level)
        {
            if (!springs[model].ContainsKey(level))
                return 0;

            return springs[model][level];
        }

        private int GetSpringsPerLevelFor(DangerLevel level)
        {
            if (!springsPerLevel.ContainsKey(level))
                return 0;

            return springsPerLevel[level];
        }

        private int GetGladesAmountFor(DangerLevel level)
        {
            if (!glades.ContainsKey(level))
                return 0;

            return glades[level];
        }

        /// <summary>
        /// The three dictionaries hold the counts gathered once by TestGlades: glades per danger
        /// level, springs per level, and springs per water type per level.
        /// </summary>
        private Dictionary<DangerLevel, int> glades = new Dictionary<DangerLevel, int>();
        private Dictionary<DangerLevel, int> springsPerLevel = new Dictionary<DangerLevel, int>();
        private Dictionary<WaterModel, Dictionary<DangerLevel, int>> springs = new Dictionary<WaterModel, Dictionary<DangerLevel, int>>();
    }
}
