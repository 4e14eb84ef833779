/*
 * Runs one explosion. It takes a state and a model, records which villagers, natural resources,
 * deposits and buildings have grid fields inside the model range, and spawns the visual effect.
 * After a delay it grows state.currentRadius each frame and destroys each recorded object whose
 * world position lies within the current radius. The state and model fields are set by
 * ExecuteExplosion and read by every private helper, so no helper can run before it. The four
 * cache lists are reused across calls and cleared at the start of each CacheTargets. The
 * constructor's token cancels both the delay and the per-frame yields.
 */
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using System.Threading;
using Rendania.Buildings;
using Rendania.Characters.Villagers;
using Rendania.MapObjects;
using Rendania.Model.Effects.Events;
using Rendania.Model.State;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Controller.Events
{
    public class ExplosionExecutor : Serviceable
    {
        public ExplosionExecutor(CancellationToken token)
        {
            this.token = token;
        }

        public async UniTask ExecuteExplosion(
            ExplosionState state,
            ExplosionEffectModel model)
        {
            this.state = state;
            this.model = model;

            // Targets are gathered once, against the full range, before the radius starts growing.
            // Objects that appear or move into range later are never hit.
            CacheTargets();

            // The particle is created before the delay, so the visual starts at once while
            // destruction waits for model.delay.
            CreateParticle();

            await Explode();
        }

        private void CacheTargets()
        {
            villagersCache.Clear();
            if (model.killVillagers)
            {
                foreach (Villager villager in VillagersService.Villagers.Values)
                {
                    // A villager counts as a one-field footprint at its grid position, so this
                    // check is a single distance test.
                    if (IsInRange(villager.Position.ToGrid(), Constants.Vector2IntOne))
                    {
                        villagersCache.Add(villager);
                    }
                }
            }

            resourcesCache.Clear();
            if (model.destroyResources)
            {
                foreach (NaturalResource resource in ResourcesService.NaturalResources.Values)
                {
                    if (IsInRange(resource.Field, resource.Size))
                    {
                        resourcesCache.Add(resource);
                    }
                }
            }

            depositsCache.Clear();
            if (model.destroyDeposits)
            {
                foreach (ResourceDeposit deposit in DepositsService.Deposits.Values)
                {
                    if (IsInRange(deposit.Field, deposit.Size))
                    {
                        depositsCache.Add(deposit);
                    }
                }
            }

            buildingsCache.Clear();
            if (model.destroyBuildings)
            {
                foreach (Building building in BuildingsService.Buildings.Values)
                {
                    // A building needs both a field inside the range and destroyableByEffects on
                    // its model; other buildings are never cached.
                    if (IsInRange(building.Field,
                        building.Size) && CanDestroy(building))
                    {
                        buildingsCache.Add(building);
                    }
                }
            }
        }

        private async UniTask Explode()
        {
            await Tasks.DelaySec(model.delay, token, true);
            // The radius is kept on the state, so a state whose currentRadius already reaches
            // model.range skips growth entirely. Each frame adds speed times DeltaTime. For
            // example, speed 5 at DeltaTime 0.02 adds 0.1 per frame, so a range of 10 takes 100
            // frames (2 seconds).
            while (state.currentRadius < model.range)
            {
                state.currentRadius += model.speed * GameTimeService.DeltaTime;
                DestroyObjectsIn(state.currentRadius);
                await Tasks.Yield(token);
            }
        }

        /// <summary>
        /// Every cached entry is re-checked on every frame, and entries are never removed from the
        /// caches. The null, alive and still-present checks skip objects that were destroyed on an
        /// earlier frame or removed by other code. The distance here is 3D, from the origin to a
        /// villager's Position or an object's Center, unlike the 2D grid test used when caching.
        /// </summary>
        private void DestroyObjectsIn(float radius)
        {
            for (int i = villagersCache.Count - 1; i >= 0; i--)
            {
                if (villagersCache[i] != null
                    && VillagersService.IsAlive(
                        villagersCache[i].Id)
                    && Vector3.Distance(state.origin,
                        villagersCache[i].Position) <= radius)
                {
                    villagersCache[i].Die(VillagerLossType.Death,
                        model.villagerDeathReason.key);
                }
            }

            for (int i = resourcesCache.Count - 1; i >= 0; i--)
            {
                if (resourcesCache[i] != null
                    && ResourcesService.HasNaturalResource(resourcesCache[i].Field)
                    && Vector3.Distance(state.origin,
                        resourcesCache[i].Center) <= radius)
                {
                    resourcesCache[i].Remove();
                }
            }

            for (int i = depositsCache.Count - 1; i >= 0; i--)
            {
                if (depositsCache[i] != null
                    && DepositsService.HasDeposit(depositsCache[i].Field)
                    && Vector3.Distance(state.origin,
                        depositsCache[i].Center) <= radius)
                {
                    depositsCache[i].Remove();
                }
            }

            for (int i = buildingsCache.Count - 1; i >= 0; i--)
            {
                if (buildingsCache[i] != null
                    && !buildingsCache[i].IsRemoved.Value
                    && Vector3.Distance(state.origin,
                        buildingsCache[i].Center) <= radius)
                {
                    buildingsCache[i].Remove(false);
                }
            }
        }

        private bool CanDestroy(Building building)
        {
            return building.BuildingModel.destroyableByEffects;
        }

        /// <summary>
        /// Walks every field from field to field + size - 1 on each axis. It returns true as soon
        /// as one lies strictly closer than model.range to the origin, projected onto x/z and
        /// shifted by Constants.FieldCenter. For example, field (3,4) with size (2,2) tests (3,4),
        /// (4,4), (3,5) and (4,5). A zero size on either axis tests nothing and returns false.
        /// </summary>
        private bool IsInRange(Vector2Int field, Vector2Int size)
        {
            Vector2 origin = new Vector2(state.origin.x,
                state.origin.z);

            for (int i = field.x; i < field.x + size.x; i++)
            {
                for (int j = field.y; j < field.y + size.y; j++)
                {
                    if (Vector2.Distance(origin - Constants.FieldCenter,
                        new Vector2(i, j)) < model.range)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private void CreateParticle()
        {
            // The effect prefab is placed at the origin with its own rotation. SetUp then receives
            // range and speed so the visual matches the growth computed in Explode.
            Object.Instantiate(model.effect, state.origin,
                    model.effect.transform.rotation)
                .SetUp(model.range, model.speed);
        }

        private readonly CancellationToken token;

        private ExplosionState state;
        private ExplosionEffectModel model;

        /// <summary>
        /// These are initial capacities only; the lists grow as needed and keep their contents
        /// until the next CacheTargets.
        /// </summary>
        private readonly List<Villager> villagersCache =
            new(10);

        private readonly List<Building> buildingsCache =
            new(10);

        private readonly List<ResourceDeposit> depositsCache =
            new(10);

        private readonly List<NaturalResource> resourcesCache =
            new(100);
    }
}
