/*
 * Tracks the natural resources on the map by grid field, and which of them can be harvested,
 * grouped by the good they yield. Registering a resource places it on the map grid and blocks its
 * field for pathing. It becomes available at once if its state says so, or later when the glades
 * service reports its field made accessible, which also reopens the field. Unregistering undoes
 * the grid and pathing changes, drops the resource from every lookup and from the saved world
 * state, then publishes it on the removal stream. Loading also builds a map from each good name to
 * the camp models whose recipes yield it.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.MapObjects;
using Rendania.Model.Configs;
using Rendania.Services.World;
using Pathfinding;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Services
{
    public class ResourcesService : GameService, IResourcesService
    {
        public IObservable<NaturalResource> OnResourceRemoved => resourceRemovedSubject;
        /// <summary>
        /// One resource per field, keyed by the resource's own Field; RegisterResource's Add throws
        /// on a second resource for the same field.
        /// </summary>
        public Dictionary<Vector2Int, NaturalResource> NaturalResources { get; } = new();
        /// <summary>
        /// Only unlocked resources appear here, grouped by RefGoodName; a good's list is created
        /// the first time one of its resources is made available.
        /// </summary>
        public Dictionary<string, List<NaturalResource>> AvailableResources { get; } = new();
        /// <summary>
        /// A camp with two recipes for the same good is added to that good's list twice, since
        /// AddRecipeToMatrix does not check for an existing entry.
        /// </summary>
        public Dictionary<string, List<CampModel>> CampsMatrix { get; } = new();
        public ReactiveProperty<HarvestRequest> CurrentHarvestRequest { get; } = new();
        /// <summary>
        /// Set before the removal event fires, so subscribers reading it see the field of the
        /// resource being removed.
        /// </summary>
        public Vector2Int LastRemovedResource { get; private set; }

        Subject<NaturalResource> resourceRemovedSubject = new();

        protected override IService[] GetDependencies() => new IService[]
        {
            Serviceable.GameContentService
        };

        protected override UniTask OnLoading()
        {
            Subscribe();
            PrepareCampsMatrix();
            return base.OnLoading();
        }

        void Subscribe()
        {
            Serviceable.GladesService.OnFieldMadeAccessible
                .Subscribe(OnFieldUnlocked).AddTo(destroyDisposables);
        }

        public void RegisterResource(NaturalResource resource)
        {
            // Checked only when DebugModes.Assertions is on; otherwise a duplicate field surfaces
            // as the exception from Dictionary.Add below.
            if (DebugModes.Assertions)
                Assert.IsFalse(NaturalResources.ContainsKey(resource.Field));

            Serviceable.MapService.PlaceOnGrid(resource);
            // A newly registered resource blocks its field; UnlockResource makes it traversable
            // again, so only locked resources stay impassable.
            Serviceable.MapService.SetTraversable(resource.Field, false);
            NaturalResources.Add(resource.Field, resource);
            
            if (resource.State.isAvailable)
                UnlockResource(resource);
        }

        public void UnregisterResource(NaturalResource resource)
        {
            if (DebugModes.Assertions)
                Assert.IsTrue(NaturalResources.ContainsKey(resource.Field));
            
            Serviceable.MapService.RemoveFromGrid(resource);
            Serviceable.MapService.SetTraversable(resource.Field, true);
            NaturalResources.Remove(resource.Field);
            // Expects a list for this good to exist, and only SetAvailable creates one.
            // List.Remove leaves the list unchanged when this resource was never added to it.
            AvailableResources[resource.Model.RefGoodName].Remove(resource);
            Serviceable.StateService.World.naturalResources.Remove(resource.Field);

            LastRemovedResource = resource.Field;
            resourceRemovedSubject.OnNext(resource);
        }
        
        void OnFieldUnlocked(Vector2Int field)
        {
            // The availability check keeps an already unlocked resource from being added to
            // AvailableResources a second time.
            if (HasNaturalResource(field) && !GetNaturalResource(field).State.isAvailable)
                UnlockResource(NaturalResources[field]);
        }

        void UnlockResource(NaturalResource resource)
        {
            Serviceable.MapService.SetTraversable(resource.Field, true);
            SetAvailable(resource);
        }

        void SetAvailable(NaturalResource resource)
        {
            if (!AvailableResources.ContainsKey(resource.Model.RefGoodName))
                AvailableResources.Add(resource.Model.RefGoodName, new List<NaturalResource>());

            // Guards against one resource appearing twice in its good's list, which
            // OnFieldUnlocked's availability check is meant to prevent.
            if (DebugModes.Assertions)
                Assert.IsFalse(AvailableResources[resource.Model.RefGoodName].Contains(resource));
            AvailableResources[resource.Model.RefGoodName].Add(resource);
            resource.State.isAvailable = true;
        }
        
        public NaturalResource GetNaturalResource(Vector2Int pos)
        {
            if (DebugModes.Assertions)
                Assert.IsTrue(HasNaturalResource(pos), $"No natural resource on {pos}");
            return NaturalResources[pos];
        }

        public bool HasNaturalResource(Vector2Int pos) =>
            NaturalResources.ContainsKey(pos);

        void PrepareCampsMatrix()
        {
            foreach (var building in Serviceable.Settings.Buildings)
            {
                if (building is CampModel camp)
                    foreach (var recipeModel in camp.recipes)
                        AddRecipeToMatrix(recipeModel, camp);
            }
        }

        void AddRecipeToMatrix(CampRecipeModel recipe, CampModel camp)
        {
            if (!CampsMatrix.ContainsKey(recipe.refGood.Name))
                CampsMatrix.Add(recipe.refGood.Name, new List<CampModel>());
            CampsMatrix[recipe.refGood.Name].Add(camp);
        }

        /// <summary>
        /// Uses the camp's world x and z, shifted back by Constants.FieldCenter so they line up
        /// with integer field coordinates. The test is strict, so a resource exactly maxDistance
        /// away is out of range.
        /// </summary>
        public bool InDistance(Camp camp, NaturalResource res) =>
            Vector2.Distance(new Vector2(camp.Center.x, camp.Center.z) - Constants.FieldCenter, res.Field) < camp.model.maxDistance;
    }

    /// <summary>
    /// Carries only the good name taken from the resource model, plus whether the request cancels
    /// rather than starts harvesting.
    /// </summary>
    public class HarvestRequest
    {
        public readonly string goodName;
        public readonly bool isCancel;

        public HarvestRequest(Model.NaturalResourceModel type, bool isCancel)
        {
            this.goodName = type.RefGoodName;
            this.isCancel = isCancel;
        }
    }
}
