/*
 * Spawns one seal per entry in the world state's seals from that seal model's prefab and tracks
 * them in a list. They are destroyed when map generation starts and spawned again at cycle end.
 * The first spawn happens once the map is ready and before the subscriptions, so events only act
 * after the initial set exists.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

namespace Rendania.WorldMap.Controllers
{
    public class WorldSealsController : WorldMB
    {
        void Start()
        {
            CallWhenMapReady(SetUp);
        }


        void PrepareForEvents()
        {
            WorldBlackboardService.OnCycleEndPhase
                .Where(phase => phase == CycleEndPhase.MapGenerationStarted)
                .Subscribe(_ => DestroySeals())
                .AddTo(this);
            WorldBlackboardService.OnCycleEndPhase
                .Where(phase => phase == CycleEndPhase.CycleEnded)
                .Subscribe(_ => SpawnSeals())
                .AddTo(this);
        }


        void SetUp()
        {
            SpawnSeals();
            PrepareForEvents();
        }


        List<WorldSeal> seals = new();


        void SpawnSeals()
        {
            foreach (var state in MB.WorldStateService.Seals.Values)
            {
                CreateNewSeal(state, MB.Settings.GetWorldSeal(state.model));
            }
        }


        void CreateNewSeal(
            WorldSealState state,
            Rendania.Model.WorldSealModel model)
        {
            // Instantiated with no parent, so the local position WorldSeal sets is also its world
            // position.
            var seal = Instantiate(model.prefab);
            seal.SetUp(state);
            seals.Add(seal);
        }


        void DestroySeals()
        {
            foreach (var seal in seals)
            {
                seal.Destroy();
            }

            // Clearing after destroying leaves the list empty for the next spawn, so old
            // references never build up.
            seals.Clear();
        }


        void EditorSetUp()
        {
            this.EnsureArray(seals, out seals, null, 0);
        }
    }
}
