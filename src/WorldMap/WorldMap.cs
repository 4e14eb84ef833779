/*
 * Builds the world map's field objects from the world state and routes field clicks. EarlySetUp
 * runs once the meta controller is ready. It creates a state if none exists, spawns one pooled
 * field per state entry, links neighbors, makes the origin a city and subscribes to cycle-end
 * phases. SetUp, a calendar loading callback, turns a won field into a city, listens for clicks
 * and refreshes views. The fields dictionary is the same instance published as
 * WorldMapService.FieldsMap, so clearing and refilling it during regeneration changes that map as
 * well.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Rendania.Model;
using Rendania.Model.Sound;
using UniRx;
using UnityEngine;

namespace Rendania.WorldMap
{
  public class WorldMap : WorldMB
  {
    private WorldState State => MB.WorldStateService.WorldState;

    [SerializeField] private WorldField               fieldPrefab;
    [SerializeField] private Transform                fieldsParent;
    private                  Dictionary<Vector3Int, WorldField> fields;

    private void Start()
    {
      CallWhenMetaControllerReady(EarlySetUp);
      WorldCalendarService.AddLoadingCallback(SetUp);
    }

    private void EarlySetUp()
    {
      EnsureMap();
      MapFields();
      SetUpAdjacentField();
      EnsureCapitalState();
      PrepareForEvents();
    }

    private void EnsureMap()
    {
      // Only an empty state triggers generation, so an existing state is reused.
      if (State.fields.Count == 0)
      {
        GenerateNewMap();
      }
    }

    private void RegenerateMap() => RegenerateMapAsync().Forget();

    private void GenerateNewMap() => MB.WorldStateService.GenerateNewState();

    private void PrepareForEvents()
    {
      // Borders are hidden when the end-of-cycle animations start. RefreshViews rebuilds them once
      // CycleEnded arrives, which RegenerateMapAsync also publishes after a rebuild.
      WorldBlackboardService.OnCycleEndPhase
                            .Where(phase => phase == CycleEndPhase.AnimationsSequenceStartd)
                            .Subscribe(_ => HideBorders())
                            .AddTo(this);

      WorldBlackboardService.OnCycleEndPhase
                            .Where(phase => phase == CycleEndPhase.CycleEnded)
                            .Subscribe(_ => RefreshViews())
                            .AddTo(this);

      WorldBlackboardService.MapDebugRefreshRequested
                            .Subscribe(_ => RefreshViews())
                            .AddTo(this);

      WorldBlackboardService.OnCycleEndPhase
                            .Where(phase => phase == CycleEndPhase.MapGenerationRequested)
                            .Subscribe(_ => RegenerateMap())
                            .AddTo(this);
    }

    private void SetUp()
    {
      CheckForNewCities();
      PrepareForInput();
      RefreshViews();
    }

    private void PrepareForInput()
    {
      WorldBlackboardService.OnFieldClicked
                            .Subscribe(FieldClicked)
                            .AddTo(this);
    }

    private void MapFields()
    {
      fields = new Dictionary<Vector3Int, WorldField>();

      foreach (var fieldState in State.fields.Values)
      {
        CreateField(fieldState, fields);
      }

      WorldMapService.FieldsMap = fields;
    }

    private void CreateField(WorldFieldState state, Dictionary<Vector3Int, WorldField> fields)
    {
      var field = WorldPoolService.Get(fieldPrefab, fieldsParent);
      field.SetUp(state);
      // Dictionary.Add throws if two states carry the same position.
      fields.Add(state.field, field);
    }

    private void SetUpAdjacentField()
    {
      foreach (var field in fields.Values)
      {
        // This runs only after every field exists, because neighbors are looked up in the finished
        // dictionary.
        field.AdjacentFields = CalculateAdjacentFieldsFor(field);
      }
    }

    private List<WorldField> CalculateAdjacentFieldsFor(WorldField field)
    {
      var fields = new List<WorldField>();
      // Only directions that land on an existing field are kept, so fields on the map's edge get
      // fewer neighbors.
      foreach (var dir in Constants.CubicDirections)
      {
        if (this.fields.ContainsKey(field.CubicPos + dir))
        {
          fields.Add(this.fields[field.CubicPos + dir]);
        }
      }

      return fields;
    }

    private void EnsureCapitalState()
    {
      // The origin is the capital; it becomes a city with zero population and zero score unless it
      // already is one. The indexer throws if no field exists at the origin.
      var capital = Vector3Int.zero;
      if (fields[capital].IsCity())
        return;
      SetAsCompleted(capital, 0, 0);
    }

    private void CheckForNewCities()
    {
      CheckForPlayerCity();
    }

    private void CheckForPlayerCity()
    {
      // A won field is applied once: it becomes a city with the stored population and score, and
      // the state's won values are reset so they are not applied again.
      if (State.wonField == null)
        return;

      SetAsCompleted(State.wonField.Value, State.wonFieldPopulation, State.wonFieldScore);
      State.wonField = null;
      State.wonFieldPopulation = 0;
      State.wonFieldScore = 0;
    }

    private void SetAsCompleted(Vector3Int cubicPos, int population, int score)
    {
      // A position that is already a city keeps its existing town; the conflict is logged and
      // nothing changes.
      if (fields[cubicPos].IsCity())
      {
        Log.Error($"Can't spawn new town on {cubicPos}. {fields[cubicPos].State.name} already exist here");
        return;
      }

      fields[cubicPos].SetAsCity(population, score);
    }

    private void CreateBorders()
    {
      var bordersCalc = new BordersCalculator(fields);
      bordersCalc.RecalculateBorders();
    }

    private void HideBorders()
    {
      foreach (var pair in fields)
      {
        pair.Value.ResetBorders();
      }
    }

    private void RefreshViews()
    {
      // Every view is set up before the borders are recalculated across the whole field
      // dictionary.
      foreach (var field in fields.Values)
      {
        field.SetUpView();
      }

      CreateBorders();
    }

    private void FieldClicked(Vector3Int cubicPos) =>
      FieldClicked(GetField(cubicPos));

    private void FieldClicked(WorldField field)
    {
      // The order sets priority: the capital comes before an event, and an event before a normal
      // pick. Only a field that fails CanBePicked plays the failure sound.
      if (field.IsCapitalField())
      {
        PickCapital(field);
        return;
      }

      if (MB.WorldStateService.HasEvent(field.CubicPos))
      {
        PickEvent(field);
        return;
      }

      if (!CanBePicked(field))
      {
        PlayFailedPickSound();
        return;
      }

      Pick(field);
    }

    private bool CanBePicked(WorldField field) => WorldMapService.CanBePicked(field);

    private void Pick(WorldField field)
    {
      CallPickEvent(field);
      PlayPickedSound(field);
    }

    private void PickEvent(WorldField field)
    {
      CallEventFieldEvent(field);
    }

    private void PickCapital(WorldField field)
    {
      PlayPickedSound(field);
      CallCapitalFieldEvent(field);
    }

    private void PlayFailedPickSound() => MB.SoundsManager.PlayFailedSound();

    private void PlayPickedSound(WorldField field)
    {
      MB.SoundsManager.PlaySoundEffect(GetPickedSound(field));
    }

    private SoundModel GetPickedSound(WorldField field)
    {
      // Outside the sealed biome the standard zoom-in sound is used. Inside it, the sound comes
      // from the seal state returned by GetNearbySeal, and a missing sound list yields null.
      if (field.Biome != MB.Settings.worldConfig.sealedBiome)
        return MB.Sounds.WorldZoomIn;

      var sealState = MB.WorldStateService.GetNearbySeal(field.CubicPos);
      return sealState.worldZoomInSound?.GetNext();
    }

    private void CallCapitalFieldEvent(WorldField field)
    {
      WorldBlackboardService.OnCapitalFieldClicked.OnNext(field);
    }

    private void CallPickEvent(WorldField field)
    {
      WorldBlackboardService.OnPlayableFieldClicked.OnNext(field);
    }

    private void CallEventFieldEvent(WorldField field)
    {
      WorldBlackboardService.OnEventFieldClicked.OnNext(field);
    }

    private WorldField GetField(Vector3Int cubicPos) => WorldMapService.GetField(cubicPos);

    private async UniTaskVoid RegenerateMapAsync()
    {
      // Input stays locked for the whole rebuild. Publishing CycleEnded afterwards triggers the
      // RefreshViews subscription, which sets up views and borders for the new fields.
      LockInput();
      CallGenerationStartEvent();
      await RebuildFields();
      CallGenerationEndEvent();
      CallCycleEndEvent();
      ReleaseInput();
    }

    private void CallGenerationStartEvent() =>
      WorldBlackboardService.OnCycleEndPhase.OnNext(CycleEndPhase.MapGenerationStarted);

    private void CallGenerationEndEvent() =>
      WorldBlackboardService.OnCycleEndPhase.OnNext(CycleEndPhase.MapGenerationEnded);

    private static void CallCycleEndEvent() =>
      WorldBlackboardService.OnCycleEndPhase.OnNext(CycleEndPhase.CycleEnded);

    private void LockInput() => MB.InputService.LockInput(this);

    private void ReleaseInput() => MB.InputService.ReleaseInput(this);

    private async UniTask RebuildFields()
    {
      // Old fields go back to the pool before the new state is generated, and adjacency is
      // recomputed only after all the new fields are spawned.
      await ClearOldField();
      GenerateNewMap();
      await SpawnNewFields();
      SetUpAdjacentField();
    }

    private async UniTask ClearOldField()
    {
      // Awaits Tasks.Yield with the component's destroy token before returning fields to the pool.
      await Tasks.Yield(GetDestroyToken());
      foreach (var field in fields.Values)
      {
        WorldPoolService.Return(fieldPrefab, field);
      }

      fields.Clear();
    }

    private async UniTask SpawnNewFields()
    {
      await Tasks.Yield(GetDestroyToken());
      foreach (var fieldState in State.fields.Values)
      {
        CreateField(fieldState, fields);
      }
    }
  }
}
