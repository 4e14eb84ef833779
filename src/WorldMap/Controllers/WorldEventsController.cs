using System.Collections.Generic;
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
        }


        Dictionary<Vector3Int, WorldEvent> events = new();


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
