/*
 * Answers questions about the current run from the conditions held in the state service, such as
 * challenge, custom game and blight settings. It combines them to tell whether this run counts as
 * a regular game.
 */
using Rendania.Model.State;
using UnityEngine;

namespace Rendania.Services
{
    public class ConditionsService : GameService, IConditionsService
    {
        ConditionsState Conditions => Serviceable.StateService.Conditions;

        public bool IsChallange()
        {
            return Conditions.isDailyChallange;
        }

        public bool IsCustomGame()
        {
            return Conditions.isCustomGame;
        }

        public bool IsBlightActive()
        {
            return Conditions.isBlightActive;
        }

        public float GetBlightFootprintRate()
        {
            return Conditions.blightFootprintRate;
        }

        public float GetBlightCoruptionRate()
        {
            return Conditions.blightCorruptionRate;
        }

        public bool IsNotRegularGame()
        {
            // Any single condition is enough: a custom game, a daily challenge, a world map field
            // of Vector3Int.zero, or a tutorial replayed past its end phase.
            return IsCustomGame() || IsChallange() || Conditions.worldMapField == Vector3Int.zero ||
                IsRepeatingTutorial();
        }

        bool IsRepeatingTutorial()
        {
            // Biomes without tutorials never count as a repeated tutorial; otherwise the persisted
            // phase must be beyond the end phase for tut2Config.
            if (!Serviceable.TutorialService.IsAnyTutorial(Serviceable.Biome))
            {
                return false;
            }
            
            return Serviceable.TutorialService.PersistentPhase.Value >
                Serviceable.Settings.tutorialsConfig .GetEndPhaseFor(Serviceable.Settings.tutorialsConfig.tut2Config);
        }
    }
}
