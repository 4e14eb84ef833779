/*
 * Launches death missiles for blackboard requests and for missile states already in the shared
 * list, letting a new missile start only after delay seconds of game time have passed since the
 * last launch. Each request becomes a state holding the effect name, origin, a starting pose at
 * the origin and the target villager's id. The state stays in the list until its missile's Kill
 * finishes.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Rendania.Model;
using Rendania.Model.Effects.Events;
using Rendania.Model.State;
using UniRx;
using UnityEngine;

namespace Rendania.Controller.Events
{
    public class DeathMissilesController : GameMB
    {
        [SerializeField] float delay = 0.5f;

        /// <summary>
        /// Game time of the last launch; it starts at 0, so with delay 0.5 the first missile waits
        /// until game time exceeds 0.5.
        /// </summary>
        float lastSpawn;

        List<DeathMissileState> DeathMissilesStates => GameMB.StateService.Events.deathMissiles;

        void Start()
        {
            PrepareForEvents();
            CallWhenGameReady(RestoreDeathMissiles);
        }

        void PrepareForEvents()
        {
            GameMB.GameBlackboardService.OnDeathMissileRequested
                .Subscribe(SpawnNewMissile)
                .AddTo(this);
        }

        void RestoreDeathMissiles()
        {
            foreach (var state in DeathMissilesStates)
            {
                var effect = MB.Settings.GetEffect(state.model) as VillagersDeathMissileEffectModel;
                SpawnMissile(GetMissile(effect), state, effect).Forget();
            }
        }

        void SpawnNewMissile(DeathMissileRequest request)
        {
            var state = CreateState(request);
            DeathMissilesStates.Add(state);
            SpawnMissile(GetMissile(request.effect), state, request.effect).Forget();
        }

        async UniTaskVoid SpawnMissile(DeathMissile missile, DeathMissileState state, VillagersDeathMissileEffectModel model)
        {
            // Setting lastSpawn right after the wait holds other waiting missiles back; a launch
            // at 10.0 with delay 0.5 lets the next go only after 10.5.
            await Tasks.WaitUntil(CanSpawnNext, GetDestroyToken());
            lastSpawn = GameMB.GameTime;
            await missile.Kill(state, model);
            DeathMissilesStates.Remove(state);
        }

        bool CanSpawnNext() => GameMB.GameTime > lastSpawn + delay;

        DeathMissileState CreateState(DeathMissileRequest request) => new DeathMissileState
        {
            model = request.effect.Name,
            origin = request.origin,
            pose = new Pose(request.origin, Quaternion.identity),
            villagerId = request.villager.Id
        };

        /// <summary>
        /// Each spawn gets a new missile instance from the effect's prefab.
        /// </summary>
        DeathMissile GetMissile(VillagersDeathMissileEffectModel model) => Instantiate(model.visualEffect);
    }
}
