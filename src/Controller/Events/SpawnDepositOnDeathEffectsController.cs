/*
 * Turns villager deaths into resource deposits. Each effect name in the shared
 * spawn-deposit-on-death list is looked up in settings and rolled against its chance. On a
 * successful roll, a field is chosen: first the villager's own grid field, then its neighbours
 * within one step. A field qualifies if it is in bounds and either empty or holding a road. Any
 * object on the chosen field is removed as a Building. Then a full deposit state is registered in
 * the world state under that field, and a random prefab from the model is instantiated and set up
 * with it.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Buildings;
using Rendania.Characters;
using Rendania.Characters.Villagers;
using Rendania.MapObjects;
using Rendania.Model;
using Rendania.Model.Effects;
using Rendania.Model.Effects.Events;
using Rendania.Services.UI;
using Rendania.View.Debugging;
using Rendania.View.HUD;
using UniRx;
using UnityEngine;

namespace Rendania.Controller.Events {

public class SpawnDepositOnDeathEffectsController : GameMB {

    /// <summary>
    /// Read live from shared state on every death, so effects added after Start still apply to
    /// later deaths.
    /// </summary>
    List<string> Effects             => StateService.Effects.spawnDepositOnDeathEffects;

    void Start() {
        PrepareForEvents();
    }

    void PrepareForEvents() {
        // Other loss types are filtered out here, so only deaths reach OnVillagerDied.
        VillagersService.OnVillagerRemoved
            .Where(v => v.state.lossType == VillagerLossType.Death)
            .Subscribe(OnVillagerDied)
            .AddTo(this);
    }

    void OnVillagerDied(Villager villager) {
        foreach ( var effectName in Effects ) {
            // Each listed effect rolls on its own, so two entries can each spawn a deposit for the
            // same death.
            EvaluateEffect(Settings.GetEffect(effectName) as SpawnDepositOnDeathEffectModel, villager);
        }
    }

    void EvaluateEffect(SpawnDepositOnDeathEffectModel effect, Villager villager) {
        if ( !RNG.Roll(effect.chance) ) {
            return;
        }
        SpawnDeposit(effect.deposit, GetBestFieldFor(villager));
    }

    void SpawnDeposit(ResourceDepositModel toSpawn, Vector2Int field) {
        // The none sentinel from GetBestFieldFor means no candidate field fitted, so nothing is
        // cleared or spawned.
        if ( field == Constants.Vector2IntNone ) {
            return;
        }

        // CanSpawnOn accepts fields with a road, so this is where such a road is taken off before
        // the deposit is placed.
        ClearBuildingsFor(field);
        CreateDeposit(toSpawn, field);
    }

    void CreateDeposit(ResourceDepositModel toSpawn, Vector2Int field) {
        var state = CreateResourceDepositState(field, toSpawn);
        StateService.World.resourcesDeposits.Add(field, state);
        Instantiate(toSpawn.prefabs.RandomElement()).SetUp(state);
    }

    ResourceDepositState CreateResourceDepositState(Vector2Int position, ResourceDepositModel model) {
        // A new deposit starts full, with chargesLeft equal to maxCharges, and both active and
        // available.
        return new ResourceDepositState {
            id              = StateService.GetUniqueId(),
            position        = position,
            size            = model.size,
            maxCharges      = model.charges,
            chargesLeft     = model.charges,
            model           = model.Name,
            isActive        = true,
            isAvailable     = true,
        };
    }

    void ClearBuildingsFor(Vector2Int field) {
        if ( MapService.IsFieldEmpty(field) ) {
            return;
        }

        (MapService.GetObjectOn(field) as Building).Remove(false);
    }

    /// <summary>
    /// The own field is tried first, then the 3x3 block in x-major order from (-1,-1). For example,
    /// a villager standing on a building at (10,4) gets (9,3) if that field fits. The centre is
    /// checked again at (0,0) in the loop.
    /// </summary>
    Vector2Int GetBestFieldFor(Villager villager) {
        var guess = villager.Position.ToGrid();

        if ( CanSpawnOn(guess) ) {
            return guess;
        }

        for ( int x = -1; x <= 1; x++ ) {
            for ( int y = -1; y <= 1; y++ ) {
                if ( CanSpawnOn(guess + new Vector2Int(x, y)) ) {
                    return guess + new Vector2Int(x, y);
                }
            }
        }

        return Constants.Vector2IntNone;
    }

    bool CanSpawnOn(Vector2Int field) {
        // Bounds are checked before any map lookup on the field.
        if ( !MapService.InBounds(field) ) {
            return false;
        }
        return MapService.IsFieldEmpty(field) || MapService.GetObjectOn(field) is Road;
    }

}

}
