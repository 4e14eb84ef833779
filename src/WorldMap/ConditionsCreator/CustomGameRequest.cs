/*
 * Carries the player's custom game choices, which CustomGameConditionsCreator copies or derives
 * into the game conditions, plus ModifierData describing each picked modifier.
 */
using System.Collections.Generic;
using Rendania.Model;
using Rendania.Model.State.CustomGames;

namespace Rendania.WorldMap.ConditionsCreator
{
    public class CustomGameRequest
    {
        /// <summary>
        /// Seeds the map pick and the filler race shuffle, and is also stored as the game seed.
        /// </summary>
        public int seed;
        public BiomeModel biome;
        public DifficultyModel difficulty;
        public List<ModifierData> modifiers;
        /// <summary>
        /// May be empty; the creator then fills races from unlocked ones and uses the first of them
        /// for villagers.
        /// </summary>
        public List<RaceModel> races;
        public List<Good> embarkGoods;
        public List<EffectModel> embarkEffects;
        public List<CustomGameTradeTownData> tradeTowns;

        public string blueprintsConfig;

        public bool isBlightActive;
        public float blightFootprintRate;
        public float blightCorruptionRate;

        public int reputationToWin;
        public int reputationPenaltyToLoose;
        public float reputationPenaltyPerSec;

        public float drizzleDuration;
        public float clearanceDuration;
        public float stormDuration;

        public int positiveSeasonalEffectsAmount;
        public int negativeSeasonalEffectsAmount;
        public List<SeasonalEffect> seasonalEffects;
    }

    public class ModifierData
    {
        public string model;
        public string effect;
        public bool isPositive;
        public bool isEarly;
        public bool isPicked;
        public ModifierType type;

        /// <summary>
        /// Note the parameter order: isEarly comes before isPositive. isPicked is not set here and
        /// keeps false.
        /// </summary>
        public ModifierData(
            string model,
            string effect,
            bool isEarly,
            bool isPositive,
            ModifierType type
        )
        {
            this.model = model;
            this.effect = effect;
            this.isPositive = isPositive;
            this.isEarly = isEarly;
            this.type = type;
        }
    }
}
