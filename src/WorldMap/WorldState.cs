/*
 * Serializable world-map save data. WorldState is the root: it holds the seed, the last game
 * result, won-field details, the version, per-cycle progress and cycle effects. It also holds
 * per-coordinate maps of fields, cities, modifiers, events and seals, plus failed cities and the
 * queue of unused town name keys. The remaining classes are plain records it holds, and
 * CapitalUpgradePreviewRequest pairs a capital structure with an upgrade.
 */
using System.Collections.Generic;
using Rendania.Model;
using Rendania.Model.Goals;
using Rendania.Model.Meta;
using Rendania.Model.State;
using Newtonsoft.Json;
using UnityEngine;

namespace Rendania.WorldMap
{
    public class WorldState
    {
        public int seed;
        public GameResultState gameResult;

        /// <summary>
        /// Nullable, so a save can record that there is no won field.
        /// </summary>
        public Vector3Int? wonField;
        public int wonFieldPopulation;
        public int wonFieldScore;

        public string version;

        public CycleState cycle = new CycleState();
        public CycleConditionsState cycleConditions = new CycleConditionsState();
        public CycleEffectsState effects = new CycleEffectsState();

        /// <summary>
        /// Newtonsoft writes dictionary keys as JSON property names. The converter attribute lets
        /// these Vector3Int-keyed maps be written and read back.
        /// </summary>
        [JsonConverter(typeof(DictionaryConverter<Vector3Int, WorldFieldState>))]
        public Dictionary<Vector3Int, WorldFieldState> fields = new Dictionary<Vector3Int, WorldFieldState>();

        [JsonConverter(typeof(DictionaryConverter<Vector3Int, WorldCityState>))]
        public Dictionary<Vector3Int, WorldCityState> cities = new Dictionary<Vector3Int, WorldCityState>();

        [JsonConverter(typeof(DictionaryConverter<Vector3Int, WorldModifierState>))]
        public Dictionary<Vector3Int, WorldModifierState> modifiers = new Dictionary<Vector3Int, WorldModifierState>();


        [JsonConverter(typeof(DictionaryConverter<Vector3Int, WorldEventState>))]
        public Dictionary<Vector3Int, WorldEventState> worldEvents = new Dictionary<Vector3Int, WorldEventState>();


        [JsonConverter(typeof(DictionaryConverter<Vector3Int, WorldSealState>))]
        public Dictionary<Vector3Int, WorldSealState> seals = new Dictionary<Vector3Int, WorldSealState>();


        public List<WorldCityState> failedCities = new List<WorldCityState>();
        /// <summary>
        /// A Queue keeps first-in, first-out order: name keys come out in the order they were
        /// enqueued.
        /// </summary>
        public Queue<string> townsNamesKeysLeft = new Queue<string>();
    }


    /// <summary>
    /// Progress tracked within one cycle: year counters, games played and won, difficulty bounds,
    /// seen and finished modifiers and events, seal fragments and the seal attempt, pending rewards
    /// and active goals.
    /// </summary>
    public class CycleState
    {
        public int year;
        public int yearsInCycle;

        public int gamesPlayedInCycle;
        public int gamesWonInCycle;
        /// <summary>
        /// Starting at -100 and 100 keeps the highest value below the lowest until a won difficulty
        /// is recorded.
        /// </summary>
        public int highestDifficultyWonInCycle = -100;
        public int lowestDifficultyWonInCycle = 100;

        public string cycleStartHighestWonSeal;
        public int cycleStartHighestWonDifficulty = -100;


        public List<string> seenModifiers = new List<string>();
        public List<string> seenEvents = new List<string>();
        public List<string> finishedModifiers = new List<string>();
        public List<string> finishedEvents = new List<string>();


        public int sealFragments;
        public int totalSealFragments;
        public string sealTried;
        public bool sealWon;


        public List<string> activeEventsEffects = new List<string>();
        public List<WorldEventResult> eventsToReward = new List<WorldEventResult>();
        public int modifierRewardsToCollect;

        public List<GoalState> activeCycleGoals = new List<GoalState>();
    }

    public class CycleConditionsState
    {
        public int bonusPreparationPointsUsed;
    }


    public class CycleEffectsState
    {
        public int lastPerksUpdateInGamesWon;

        public int bonusEmbarkVillagers;
        public int bonusPreparationPoints;
        public int bonusEmbarkRange;
        public List<CyclePerkState> perks = new List<CyclePerkState>();
        public List<string> bonusEmbarkEffects = new List<string>();
        public List<Good> bonusEmbarkGoods = new List<Good>();
        
    }

    public class CyclePerkState
    {
        public string model;
        /// <summary>
        /// A new perk counts as one stack. wonGamesLeft is paired with hasDuration.
        /// </summary>
        public int stacks = 1;
        public bool hasDuration;
        public int wonGamesLeft;
    }


    public class WorldSealState
    {
        public Vector3Int field;
        public string model;
    }


    public class WorldFieldState
    {
        public Vector3Int field;
        public string biome;
        public bool taken;
        public string name;
        public bool hasStaticName;
        public bool blocked;

        public int firstRevealYear;
    }


    public class WorldCityState
    {
        public Vector3Int field;
        public int finishedYear;

        public int population;
        public int score;
        /// <summary>
        /// Defaults to true, so a city state counts as won unless it is set otherwise.
        /// </summary>
        public bool wasWon = true;

        public bool hasStaticName;
        public string name;
    }


    public class WorldEventResult
    {
        public string model;
        public int decisionIndex;
    }


    public class WorldModifierState
    {
        public string model;
        public Vector3Int field;
    }


    public class WorldEventState
    {
        public bool isActive;

        public string model;
        public Vector3Int field;

        /// <summary>
        /// Both fields start at -1, which is the value a fresh event carries before a reveal year
        /// or decision is written.
        /// </summary>
        public int firstRevealYear = -1;
        public int decisionIndex = -1;
    }


    public class GameResultState
    {
        public Vector3Int worldField;
        public bool hasWon;
        public int difficultyIndex;
    }


    /// <summary>
    /// Request object naming which capital structure and upgrade to preview; the constructor only
    /// stores the two.
    /// </summary>
    public class CapitalUpgradePreviewRequest
    {
        public CapitalStructureModel structure;
        public CapitalUpgradeModel upgrade;

        public CapitalUpgradePreviewRequest(CapitalStructureModel structure, CapitalUpgradeModel upgrade)
        {
            this.structure = structure;
            this.upgrade = upgrade;
        }
    }
}
