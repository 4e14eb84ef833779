using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;

namespace Rendania.WorldMap.Controllers
{
    /// <summary>
    /// Places the event's prefab on every revealed field that has a world event, asks for the
    /// event's popup when its field is clicked, and takes the event off the map once it is
    /// resolved.
    /// </summary>
    public class WorldEventsController : WorldMB
    {
        void Start()
        {
            CallWhenMapReady(SetUp);
        }


        void SetUp()
        {
            FinishPlayedEvents();
            SpawnEvents();
            PrepareForEvents();
        }


        void PrepareForEvents()
        {
            WorldBlackboardService.OnCycleEndPhase
                .Where(phase => phase == CycleEndPhase.MapGenerationStarted)
                .Subscribe(_ => ClearEvents())
                .AddTo(this);
            WorldBlackboardService.OnCycleEndPhase
                .Where(phase => phase == CycleEndPhase.CycleEnded)
                .Subscribe(_ => SpawnEvents())
                .AddTo(this);
            WorldBlackboardService.MapDebugRefreshRequested
                .Merge(WorldBlackboardService.EventsDebugRespawnRequested)
                .Subscribe(_ => RebuildEvents())
                .AddTo(this);
            WorldBlackboardService.OnEventFieldClicked.Subscribe(ShowEvent).AddTo(this);
            WorldBlackboardService.WorldEventRemovalRequested.Subscribe(RemoveEvent).AddTo(this);
            WorldBlackboardService.OnEmbark.Subscribe(StartGame).AddTo(this);
            WorldBlackboardService.OnFieldPreviewClosed.Subscribe(CancelDecision).AddTo(this);
        }


        Dictionary<Vector3Int, WorldEvent> events = new();


        /// <summary>
        /// An event whose decision started a game (GameStarted marks it active) takes that game's
        /// result once the world map is back, a won game having left a city on its field, and is
        /// resolved.
        /// </summary>
        void FinishPlayedEvents()
        {
            foreach (var state in MB.WorldStateService.WorldEvents.Values.Where(s => s.isActive).ToList())
            {
                MB.Settings.GetWorldEvent(state.model).GameFinished(state, MB.WorldStateService.IsCity(state.field));
                RemoveEvent(state);
            }
        }


        void RebuildEvents()
        {
            ClearEvents();
            SpawnEvents();
        }


        /// <summary>
        /// A hidden event gets its model only once its field is revealed, as its tooltip does.
        /// </summary>
        void SpawnEvents()
        {
            foreach (var state in MB.WorldStateService.WorldEvents.Values)
            {
                if (WorldMapService.IsRevealed(state.field))
                    SpawnEvent(MB.WorldStateService.GetRevealedEvent(state.field), WorldMapService.GetField(state.field));
            }
        }


        void SpawnEvent(WorldEventState state, WorldField field)
        {
            var model = MB.Settings.GetWorldEvent(state.model);
            var worldEvent = Instantiate(model.prefab, field.transform);
            worldEvent.model = model;
            worldEvent.state = state;
            events.Add(state.field, worldEvent);
        }


        /// <summary>
        /// Only an event on the map that a path reaches opens, as its tooltip tells.
        /// </summary>
        void ShowEvent(WorldField field)
        {
            if (!events.TryGetValue(field.CubicPos, out var worldEvent) || !WorldMapService.CanReachEvent(field))
            {
                MB.SoundsManager.PlayFailedSound();
                return;
            }

            WorldBlackboardService.WorldEventPopupRequested.OnNext(worldEvent);
        }


        void RemoveEvent(WorldEventState state)
        {
            MB.WorldStateService.WorldEvents.Remove(state.field);
            MB.WorldStateService.Cycle.finishedEvents.Add(state.model);
            if (events.Remove(state.field, out var worldEvent))
                worldEvent.gameObject.Destroy();
        }


        /// <summary>
        /// The embark screen opens on an event's field only through a decision that plays a game
        /// there: an embark starts that game, a closed screen takes the decision back.
        /// </summary>
        void StartGame(WorldField field)
        {
            if (events.TryGetValue(field.CubicPos, out var worldEvent))
                worldEvent.model.GameStarted(worldEvent.state);
        }


        void CancelDecision(WorldField field)
        {
            if (events.TryGetValue(field.CubicPos, out var worldEvent))
                worldEvent.model.CancelExecution(worldEvent.state);
        }


        void ClearEvents()
        {
            foreach (var worldEvent in events.Values)
            {
                worldEvent.gameObject.Destroy();
            }

            events.Clear();
        }
    }
}
