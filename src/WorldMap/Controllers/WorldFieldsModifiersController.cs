/*
 * Keeps one spawned object per entry in the world state's modifier collection, each parented to
 * its field's transform. Setup runs once the map is ready and does a full rebuild before
 * subscribing to events. After that, map generation start destroys the objects; cycle end, bonus
 * vision changes and debug refreshes rebuild them; and spawn requests add one state and its
 * object. A rebuild drops states whose field is taken, destroys every tracked object and then
 * spawns anew, so each object's look follows the field's current reveal status.
 */
using Rendania.Model;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;

namespace Rendania.WorldMap.Controllers
{
    public class WorldFieldsModifiersController : WorldMB
    {

        [SerializeField] private GameObject hiddenModifierPrefab;


        void Start()
        {
            CallWhenMapReady(SetUp);
        }


        void PrepareForEvents()
        {
            WorldBlackboardService.OnCycleEndPhase
                .Where(phase => phase == CycleEndPhase.MapGenerationStarted)
                .Subscribe(_ => ClearModifiers())
                .AddTo(this);
            WorldBlackboardService.OnCycleEndPhase
                .Where(phase => phase == CycleEndPhase.CycleEnded)
                .Subscribe(_ => RebuildModifiers())
                .AddTo(this);
            MB.MetaPerksService.OnBonusVisionChanged.Subscribe(_ => RebuildModifiers()).AddTo(this);
            // The rebuild runs one frame after a debug refresh request, not in the same call as
            // the request.
            WorldBlackboardService.MapDebugRefreshRequested
               .DelayFrame(1).Subscribe(_ => RebuildModifiers())
               .AddTo(this);
            WorldBlackboardService.OnModifierSpawnRequeted.Subscribe(SpawnExtraModifier).AddTo(this);
        }


        void SetUp()
        {
            RebuildModifiers();
            // Subscribing only after the first rebuild means no event can reach the handlers
            // before the initial objects exist.
            PrepareForEvents();
        }


        /// <summary>
        /// This is the only record of objects this controller instantiated, and ClearModifiers
        /// destroys exactly what is listed here.
        /// </summary>
        List<GameObject> modifiers = new();


        void RebuildModifiers()
        {
            // Taken states are removed from the persistent world state, not just skipped, so a
            // taken field's modifier is gone for good.
            RemoveTakenModifiers();
            ClearModifiers();
            SpawnModifiers();
        }


        void RemoveTakenModifiers()
        {
            // ToList takes a snapshot of the matches first, because removing entries while
            // enumerating the same collection's Values would throw.
            foreach (var state in MB.WorldStateService.Modifiers.Values.Where(IsTaken).ToList())
            {
                MB.WorldStateService.Modifiers.Remove(state.field);
            }
        }


        bool IsTaken(WorldModifierState state) =>
                MB.WorldStateService.GetField(state.field).taken;


        void SpawnModifiers()
        {
            foreach (var state in MB.WorldStateService.Modifiers.Values)
            {
                SpawnModifier(state, WorldMapService.GetField(state.field));
            }
        }


        void SpawnModifier(WorldModifierState state, WorldField field)
        {
            modifiers.Add(Instantiate(GetPrefab(state), field.transform));
            field.SetUpModifier();
        }


        /// <summary>
        /// Revealed fields look up their model through GetRevealedModifier by field rather than
        /// from state.model, while unrevealed fields all share the hidden prefab.
        /// </summary>
        GameObject GetPrefab(WorldModifierState state) =>
            WorldMapService.IsRevealed(state.field)
                ? MB.Settings.GetModifier(MB.WorldStateService.GetRevealedModifier(state.field).model).prefab
                : hiddenModifierPrefab;


        void ClearModifiers()
        {
            foreach (var mod in modifiers)
            {
                mod.Destroy();
            }

            modifiers.Clear();
        }


        void SpawnExtraModifier(ModifierSpawnRequest request)
        {
            // The state is added, not replaced, so the requested field must not already hold a
            // modifier entry.
            CreateState(request);
            SpawnModifier(MB.WorldStateService.Modifiers[request.field], WorldMapService.GetField(request.field));
        }


        void CreateState(ModifierSpawnRequest request)
        {
            MB.WorldStateService.Modifiers.Add(
                request.field,
                new WorldModifierState() { field = request.field, model = request.model.Name });
        }
    }


    /// <summary>
    /// Payload of the spawn request stream: field is a cubic hex coordinate, and only the model's
    /// Name is kept in the stored state.
    /// </summary>
    public class ModifierSpawnRequest
    {
        public Vector3Int field;
        public ModifierModel model;
    }
}
