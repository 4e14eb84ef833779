/*
 * Owns the world map save. On load it reads the world state file from the current profile folder
 * or builds a fresh state, runs the fixer, adds initial seal contracts, generates a map when no
 * fields exist, stamps the app version, writes a file only if none exists yet and rebuilds embark
 * bonuses. Afterwards it answers queries about fields, cities, events, modifiers and seals, held
 * in dictionaries keyed by cubic hex coordinates. Events and modifiers can exist without a chosen
 * model and get one the first time they are revealed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Model;
using Rendania.Services.World.DynamicGeneration;
using Rendania.WorldMap;
using Rendania.WorldMap.Model;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Services
{
  public class WorldStateService : MetaService, IWorldStateService
  {
    public const string WorldMapSaveFileName = "WorldSave.save";

    public WorldState WorldState => state;
    public CycleState Cycle => state.cycle;
    public CycleEffectsState CycleEffects => state.effects;
    public CycleConditionsState CycleConditions => state.cycleConditions;
    public GameResultState GameResult => state.gameResult;
    public Dictionary<Vector3Int, WorldFieldState> Fields => state.fields;
    public Dictionary<Vector3Int, WorldCityState> Cities => state.cities;
    public Dictionary<Vector3Int, WorldModifierState> Modifiers => state.modifiers;
    public Dictionary<Vector3Int, WorldEventState> WorldEvents => state.worldEvents;
    public Dictionary<Vector3Int, WorldSealState> Seals => state.seals;

    private WorldState state;
    private readonly WorldModifiersGenerator modifiersGenerator = new WorldModifiersGenerator();
    private readonly WorldEventsGenerator eventsGenerator = new WorldEventsGenerator();

    protected override IService[] GetDependencies() => new IService[] { SavesSupportService, MetaStateService };

    protected override async UniTask OnLoading()
    {
      // The steps run in this order because later ones read state: map generation uses state.seed,
      // and the version stamp and save need a complete state.
      state = await PrepareState();
      FixState();
      CheckForInitialSealContracts();
      CheckForInitialMap();
      SaveVersion();
      // An existing save is not rewritten here; changes made during loading reach disk only
      // through a later SaveState call.
      EnsureSave();
      RebuildCaravans();
    }

    async UniTask<WorldState> PrepareState()
    {
      if (!IsSaveStored())
        return CreateNewState();

      return await LoadState();
    }

    async UniTask<WorldState> LoadState() =>
      await SavesIOService.Get<WorldState>(GetSavePath(), Texts.SaveFiles.WorldNameKey) ?? CreateNewState();

    WorldState FixState() => new Meta.WorldStateFixer(state).Fix();

    WorldState CreateNewState()
    {
      // Records the current world support code in meta state whenever a new world is built,
      // including the null-load fallback.
      MetaStateService.SavesSupport.worldSupportCode = Settings.savesSupportConfig.currentWorldCode;

      return new WorldState
      {
        version = Application.version,
        seed = GetInitialSeed(),
        cycle = CreateNewCycleState()
      };
    }

    CycleState CreateNewCycleState() => new CycleState
    {
      yearsInCycle = CalculateYearsInCycle(),
      cycleStartHighestWonDifficulty = MetaStateService.Stats.highestWonDifficulty,
      cycleStartHighestWonSeal = MetaStateService.Stats.highestWonSeal
    };

    int GetInitialSeed()
    {
      // Seed precedence is the ironman profile's seed first, then the fixed tutorial seed until
      // tutorial games are finished, otherwise a random value.
      if (IronmanService.IsIronmanMode)
        return ProfilesService.Current.ironmanWorldSeed;

      if (!MetaStateService.HaveFinishedTutorialGames())
        return Settings.tutorialsConfig.initialWorldMapSeed;

      return RNG.Int();
    }

    void CheckForInitialSealContracts()
    {
      if (MetaStateService.Gameplay.contractedSeals.Count == 0)
        new InitialContractedSealsHelper().AddInitialSealContracts();
    }

    void CheckForInitialMap()
    {
      // A loaded save that already has fields keeps its map; a new state, or one with an empty or
      // missing field map, gets one generated.
      if (state.fields != null && state.fields.Count > 0)
        return;

      GenerateNewState();
    }

    public void GenerateNewState()
    {
      var result = new WorldMap.Controllers.Generator.WorldGenerator(GetGenerationModel(), state.seed).GenerateNewMap();

      // Only fields, events, modifiers and seals are replaced; cities and cycle data stay as they
      // were.
      state.fields = result.fields;
      state.worldEvents = result.events;
      state.modifiers = result.modifiers;
      state.seals = result.seals;
    }

    public WorldGenerationModel GetGenerationModel()
    {
      // The highest won seal, if any, picks the generation model; otherwise the world config
      // default is used. GetRevealedModifier also relies on this choice.
      if (MetaStateService.Stats.highestWonSeal.IsNotNone())
        return Settings.GetWorldSeal(MetaStateService.Stats.highestWonSeal).worldGenerationModel;

      return Settings.worldConfig.generationModel;
    }

    bool IsSaveStored() => File.Exists(GetSavePath());

    void EnsureSave()
    {
      if (!IsSaveStored())
        SaveState();
    }

    void SaveVersion() => state.version = Application.version;

    public void SaveState()
    {
      if (DebugModes.Assertions)
        Assert.IsNotNull(state, "Can't save! Game is not running!");

      JsonIO.SaveToFile(state, GetSavePath());
      Log.Info("[GS] World Save completed!");
    }

    string GetSavePath() => Path.Combine(ProfilesService.GetFolderPath(), WorldMapSaveFileName);

    public string GetDisplayNameFor(Vector3Int field)
    {
      var state = Fields[field];

      // Static names are text keys passed through GetText; other names are shown as stored. A
      // field missing from Fields throws KeyNotFoundException.
      return state.hasStaticName ? GetText(state.name) : state.name;
    }

    public List<string> GetModifiersInfluencing(Vector3Int cubicPos)
    {
      var allEvents = new List<string>();

      if (IsDebugMode && Build.debugModifiers?.Length > 0)
        return Build.debugModifiers.SelectNames().ToList();

      // Keeps modifiers within a cubic distance of at most 1. Revealing can assign a model to a
      // modifier on the spot.
      foreach (var state in Modifiers.Values)
        if (state.field.CubicDistanceTo(cubicPos) <= 1)
          allEvents.Add(GetRevealedModifier(state.field).model);

      return allEvents;
    }

    public string GetRandomTownName()
    {
      // Names are dealt from a queue so each one is handed out once per refill; an empty queue is
      // refilled from shuffled unused keys.
      if (state.townsNamesKeysLeft.Count == 0)
        state.townsNamesKeysLeft = new Queue<string>(GetUnusedNames(GetCitiesNamesKeys()));

      return state.townsNamesKeysLeft.Dequeue();
    }

    string[] GetCitiesNamesKeys() =>
      Settings.worldConfig.citiesNames
      .Select(c => c.key)
      .ToArray();

    string[] GetUnusedNames(string[] allNames)
    {
      var usedNames = new HashSet<string>(Cities.Values.Select(c => GetDisplayNameFor(c.field)));
      var unusedNames = allNames.Where(n => !usedNames.Contains(n)).ToArray();

      // When every key is already taken by an existing city, all keys are shuffled in again, so
      // names may repeat. An empty name config leaves the queue empty, and Dequeue then throws
      // InvalidOperationException.
      return unusedNames.Length == 0
        ? ArrayShuffler.ShuffleToNew(allNames)
        : ArrayShuffler.Shuffle(unusedNames);
    }

    public WorldFieldState GetField(Vector3Int cubicPos) => Fields[cubicPos];

    public void ClearCity(Vector3Int field)
    {
      if (!IsCity(field))
        return;

      state.cities.Remove(field);
      // The field is freed and its name removed, so it can be settled and named again.
      ResetField(GetField(field));
    }

    public bool IsCity(Vector3Int field) => state.cities.ContainsKey(field);

    public void ResetField(WorldFieldState field)
    {
      field.taken = false;
      field.name = null;
      field.hasStaticName = false;
    }

    public WorldSealModel GetNearbySeal(Vector3Int field)
    {
      if (HasSeal(field))
        return GetSealModel(field);

      // The field itself is checked first, then each neighbour present in Fields in
      // CubicDirections order; the first seal found wins, and finding none throws.
      foreach (var direction in Constants.CubicDirections)
        if (Fields.ContainsKey(field + direction))
          if (HasSeal(field + direction))
            return GetSealModel(field + direction);

      throw new Exception($"Can't find any seal for {field}");
    }

    public bool IsSealedBiome(Vector3Int field) => GetField(field).biome == Settings.worldConfig.sealedBiome.Name;

    public int CalculateYearsInCycle()
    {
      var baseCount = Settings.worldConfig.baseYearsInCycle;

      // For example, a base of 5 and a seal bonus of 2 gives 7 years; with no seal won, the bonus
      // is 0.
      return baseCount + GetBonusGamesPerCycle();
    }

    public int GetBonusGamesPerCycle()
    {
      if (MetaStateService.Stats.highestWonSeal.IsNone())
        return 0;

      return Settings.GetWorldSeal(MetaStateService.Stats.highestWonSeal).bonusYearsPerCycle;
    }

    public bool HasEvent(Vector3Int field) => WorldEvents.ContainsKey(field);

    public WorldEventModel GetEventModel(Vector3Int field)
    {
      if (DebugModes.Assertions)
        Assert.IsTrue(HasEvent(field), $"No event on {field}");

      return Settings.GetWorldEvent(GetEvent(field).model);
    }

    public WorldEventState GetEvent(Vector3Int field)
    {
      if (DebugModes.Assertions)
        Assert.IsTrue(HasEvent(field), $"No event on {field}");

      return WorldEvents[field];
    }

    public WorldEventState GetRevealedEvent(Vector3Int field)
    {
      if (DebugModes.Assertions)
        Assert.IsTrue(HasEvent(field), $"No event on {field}");

      var state = GetEvent(field);
      // An event's model is chosen on first reveal and stored in the state, so later reveals
      // return the same one.
      if (state.model.IsNone())
        state.model = eventsGenerator.GetNextEvent(field).Name;

      return state;
    }

    public bool HasModifier(Vector3Int field) => Modifiers.ContainsKey(field);

    public ModifierModel GetModifierModel(Vector3Int field)
    {
      if (DebugModes.Assertions)
        Assert.IsTrue(HasModifier(field), $"No modifier on {field}");

      return Settings.GetModifier(GetModifier(field).model);
    }

    public WorldModifierState GetModifier(Vector3Int field)
    {
      if (DebugModes.Assertions)
        Assert.IsTrue(HasModifier(field), $"No modifier on {field}");

      return Modifiers[field];
    }

    public WorldModifierState GetRevealedModifier(Vector3Int field)
    {
      if (DebugModes.Assertions)
        Assert.IsTrue(HasModifier(field), $"No modifier on {field}");

      var state = GetModifier(field);
      // Uses the same lazy choice as events, with the current generation model; the choice stays
      // in memory until the world is saved.
      if (state.model.IsNone())
        state.model = modifiersGenerator.GetNextModifier(GetGenerationModel(), field).Name;

      return state;
    }

    public ModifierModel GetRevealedModifierModel(Vector3Int field) =>
      Settings.GetModifier(GetRevealedModifier(field).model);

    public bool HasAnyObject(WorldFieldState field) =>
      HasModifier(field.field) || HasSeal(field.field) || HasEvent(field.field);

    /// <summary>
    /// A field counts as blocked by its own flag or by holding a modifier, seal or event.
    /// </summary>
    public bool IsBlocked(WorldFieldState field) => field.blocked || HasAnyObject(field);

    void RebuildCaravans() => MetaStateService.RebuildEmbarkBonuses();

    public bool HasSeal(Vector3Int field) => state.seals.ContainsKey(field);

    public WorldSealState GetSeal(Vector3Int field) => state.seals[field];

    public WorldSealModel GetSealModel(Vector3Int field) => Settings.GetWorldSeal(GetSeal(field).model);
  }
}
