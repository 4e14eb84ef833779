/*
 * Keeps a list of pending building destructions and carries each one out after a short random
 * delay. Blackboard requests become state entries holding the effect name and building id, and are
 * added to the shared event state; once the game is ready, entries already in that list are
 * replayed by looking their effect up by name. Each entry plays its optional visual effect on the
 * building, then turns the building into its ruin or removes it, optionally publishing news. An
 * entry leaves the list after it is handled, or when its building no longer exists.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.Model;
using Rendania.Model.Effects.Events;
using Rendania.Model.State;
using Rendania.View;
using UniRx;
using UnityEngine;

namespace Rendania.Controller.Events
{
    public class BuildingDestructionController : GameMB
    {
        /// <summary>
        /// Read from the shared event state, so entries added here are the same ones Restore
        /// replays.
        /// </summary>
        List<BuildingDestructionState> States => StateService.Events.buildingDestructions;

        readonly BuildingCreator buildingCreator = new BuildingCreator();

        void Start()
        {
            // Subscribing happens at once, while Restore is deferred through CallWhenGameReady
            // because it reads settings and existing entries.
            PrepareForEvents();
            CallWhenGameReady(Restore);
        }

        void PrepareForEvents()
        {
            GameBlackboardService.OnBuildingDestructionRequested
                .Subscribe(ScheduleDestruction)
                .AddTo(this);
        }

        void Restore()
        {
            foreach (var state in States)
            {
                // State stores only the effect name, so the model is looked up in settings; a name
                // resolving to another effect type gives null through the as cast.
                var effect = MB.Settings.GetEffect(state.model) as RemoveBuildingEffectModel;
                SpawnEffect(state, effect).Forget();
            }
        }

        void ScheduleDestruction(BuildingDestructionRequest request)
        {
            // The entry is added before the effect starts, so it is in the list for the whole
            // delay and effect.
            var state = CreateState(request);
            States.Add(state);
            SpawnEffect(state, request.effect).Forget();
        }

        async UniTaskVoid SpawnEffect(BuildingDestructionState state, RemoveBuildingEffectModel model)
        {
            // The random delay staggers destructions requested together; the destroy token cancels
            // the wait if this controller is destroyed.
            await Tasks.DelaySec(RNG.Float(), GetDestroyToken());
            // The building may have gone during the delay; the entry is then dropped with no
            // effect or news.
            if (Exist(state.building) == false)
            {
                States.Remove(state);
                return;
            }

            var building = GameMB.BuildingsService.GetBuilding(state.building);
            // The building is destroyed only after the effect's Spawn task completes.
            await SpawnEffect(model, building);
            DestroyBuilding(model, building);
            States.Remove(state);
        }

        async UniTask SpawnEffect(RemoveBuildingEffectModel model, Building building)
        {
            if (model.visualEffect == null)
                return;

            await GetEffect(model).Spawn(building);
        }

        void DestroyBuilding(RemoveBuildingEffectModel model, Building building)
        {
            // Guards against a building that was removed while the effect played.
            if (building == null || building.IsRemoved.Value)
                return;

            // News needs both the effect's publishNews flag and the player's building-loss alert
            // setting; the broadcaster requests focus on the building's field.
            if (model.publishNews && MB.ClientPrefsService.AlertsBuildingLoss.Value)
            {
                GameMB.NewsService.PublishNews(model.GetNews(building), model.newsSeverity, null, CreateBroadcaster(building.Field));
            }

            if (model.turnIntoRuin)
            {
                Ruin(building);
                return;
            }

            Remove(building);
        }

        void Ruin(Building old)
        {
            if (old.BuildingModel.ruin == null)
            {
                Log.Error($"{old} was targeted to be ruined, but has no ruin attached!");
                return;
            }

            // The field is read before Remove, and the ruin is created as a completed building on
            // that field with the old rotation.
            var field = old.Field;
            old.Remove(false);
            buildingCreator.CreateCompletedBuilding(old.BuildingModel.ruin, field, old.BuildingState.rotation);
        }
        void Remove(Building building) => building.Remove(false);

        IBroadcaster CreateBroadcaster(Vector2Int field) => new RemoteBroadcaster(() => GameBlackboardService.OnFocusRequested.OnNext(field));

        BuildingDestructionState CreateState(BuildingDestructionRequest request) => new BuildingDestructionState
        {
            model = request.effect.Name,
            building = request.building.Id
        };
        /// <summary>
        /// Each call instantiates a fresh copy of the effect prefab.
        /// </summary>
        MapObjectEffect GetEffect(RemoveBuildingEffectModel model) => Instantiate(model.visualEffect);
        bool Exist(int id) => GameMB.BuildingsService.Buildings.ContainsKey(id);
    }
}
