/*
 * Tracks springs by anchor field, the set of all fields they cover, and the available springs
 * grouped by water type. A spring becomes available on registration if its state says so, or when
 * a glade listing it is revealed. A spring whose state has a nonzero extractor id is occupied: it
 * is hidden and kept off the map grid. Removing the extractor shows the spring and returns it to
 * the grid, and the bulk grid operations skip occupied springs. The id-based lookups scan every
 * spring.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.MapObjects;
using Rendania.Model.State;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Services
{
    public class SpringsService : GameService, ISpringsService
    {
        public Subject<Extractor> OnHighlightRequested { get; } = new();
        public Subject<Extractor> OnUnhiglightRequested { get; } = new();
        public Dictionary<Vector2Int, Spring> Springs { get; } = new();
        public Dictionary<string, List<Spring>> AvailableSprings { get; } = new();
        /// <summary>
        /// Every cell under each spring's footprint, so IsSpringField also answers true for cells
        /// other than the anchor field.
        /// </summary>
        HashSet<Vector2Int> springsFields = new();

        protected override IService[] GetDependencies() => new IService[]
        {
            Serviceable.GameContentService
        };

        protected override UniTask OnLoading()
        {
            PrepareToGladReveal();
            return base.OnLoading();
        }

        void PrepareToGladReveal()
        {
            Serviceable.GladesService.OnGladeRevealed.Subscribe(OnGladRevealed).AddTo(destroyDisposables);
        }

        void OnGladRevealed(GladeState glade)
        {
            foreach (var state in glade.springs)
                UnlockFromGlade(state);
        }

        void UnlockFromGlade(SpringState spring)
        {
            if (DebugModes.Assertions)
                Assert.IsTrue(Springs.ContainsKey(spring.position),
                    $"Can't find deposit {spring.position}");

            // When assertions are off, a spring listed by the glade but never registered is
            // skipped instead of throwing on the lookup below.
            if (!Springs.ContainsKey(spring.position)) return;
            
            Unlock(Springs[spring.position]);
        }

        #region Deposits

        public void Register(Spring spring)
        {
            if (DebugModes.Assertions)
                Assert.IsFalse(Springs.ContainsKey(spring.Field),
                    $"Cant register {spring} - another resource is already on that field!");

            // An occupied spring, for example one restored with an extractor id, is registered
            // without being put on the map grid.
            if (IsFree(spring))
                Serviceable.MapService.PlaceOnGrid(spring);

            AddSpring(spring);
            if (spring.State.isAvailable)
                Unlock(spring);
        }

        void AddSpring(Spring spring)
        {
            Springs.Add(spring.Field, spring);
            // Covers Size.x by Size.y cells from the anchor; Field (4, 7) with Size (2, 2) adds
            // (4, 7), (4, 8), (5, 7) and (5, 8).
            for (int x = 0; x < spring.Size.x; x++)
            for (int y = 0; y < spring.Size.y; y++)
                springsFields.Add(new Vector2Int(spring.Field.x + x, spring.Field.y + y));
        }

        void RemoveSpring(Spring spring)
        {
            Springs.Remove(spring.Field);
            for (int x = 0; x < spring.Size.x; x++)
            for (int y = 0; y < spring.Size.y; y++)
                springsFields.Remove(new Vector2Int(spring.Field.x + x, spring.Field.y + y));
        }

        public void Unregister(Spring deposit)
        {
            if (DebugModes.Assertions)
                Assert.IsTrue(Springs.ContainsKey(deposit.Field),
                    $"No deposit registered on {deposit.Field}");
            UnregisterSpring(deposit);
        }

        void UnregisterSpring(Spring spring)
        {
            // Only free springs are on the grid, so only they are removed from it.
            if (IsFree(spring))
                Serviceable.MapService.RemoveFromGrid(spring);
            Serviceable.StateService.World.springs.Remove(spring.Field);
            RemoveSpring(spring);
            // Guarded because a water type's list exists only after one of its springs has been
            // unlocked.
            if (AvailableSprings.ContainsKey(spring.Model.WaterType))
                AvailableSprings[spring.Model.WaterType].Remove(spring);
        }

        public bool HasSpring(Vector2Int field) => Springs.ContainsKey(field);
        public Spring GetSpring(Vector2Int field) => Springs[field];
        public bool IsSpringField(Vector2Int field) => springsFields.Contains(field);

        void Unlock(Spring spring)
        {
            Log.Info($"Unlock {spring}");
            if (!AvailableSprings.ContainsKey(spring.Model.WaterType))
                AvailableSprings.Add(spring.Model.WaterType, new List<Spring>());
            AvailableSprings[spring.Model.WaterType].Add(spring);
            spring.SetAvailable();
        }

        #endregion
        #region Serialization

        /// <summary>
        /// Linear scans over all springs; GetSpring(int) throws InvalidOperationException when no
        /// spring has the id, so HasSpring(int) is checked first.
        /// </summary>
        public bool HasSpring(int id) => Springs.Values.Any(d => d.State.id == id);
        public Spring GetSpring(int id) => Springs.Values.First(d => d.State.id == id);

 
        #endregion
        #region Extractors

        /// <summary>
        /// The extractor's Field must be a spring's anchor field, or GetSpring throws. Storing the
        /// extractor id is what makes IsFree return false.
        /// </summary>
        public void ExtractorPlaced(Extractor extractor)
        {
            GetSpring(extractor.Field).State.extractor = extractor.Id;
            GetSpring(extractor.Field).Hide();
        }

        public void ExtractorRemoved(Extractor extractor)
        {
            // Zero marks the spring free again.
            GetSpring(extractor.Field).State.extractor = 0;
            GetSpring(extractor.Field).Show();
            // Occupied springs are kept off the grid, so freeing one places it back.
            ReturnToGrid(GetSpring(extractor.Field));
        }

        public bool IsFree(Spring spring) => spring.State.extractor == 0;

        /// <summary>
        /// Pairs with ReturnSpringsOnGrid; occupied springs are untouched by both, since they are
        /// already off the grid.
        /// </summary>
        public void RemoveSpringsFromGrid()
        {
            foreach (var spring in Springs.Values)
                if (IsFree(spring))
                    RemoveFromGrid(spring);
        }

        public void ReturnSpringsOnGrid()
        {
            foreach (var spring in Springs.Values)
                if (IsFree(spring))
                    ReturnToGrid(spring);
        }

        public void RemoveFromGrid(Spring spring)
        {
            Serviceable.MapService.RemoveFromGrid(spring);
        }

        public void ReturnToGrid(Spring spring)
        {
            Serviceable.MapService.PlaceOnGrid(spring);
        }

        #endregion
    }
}
