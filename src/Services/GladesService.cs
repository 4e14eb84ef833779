/*
 * Keeps track of the hidden glades in the world state and reveals them as the map is cleared.
 * Loading reveals the glade that holds the main storage field, listens for removed natural
 * resources, blocks movement through the remaining glade fields, works out each glade's danger
 * level from its relics and, on a fresh game, flags nearby resources as glade edges. When a
 * resource is removed, each orthogonal neighbour of its field is either announced as accessible or
 * reveals the hidden glade it lies in. Revealing a glade reopens its fields, clears the edge flags
 * around it, records stats and raises an event. It then cascades outward from every field of that
 * glade, which can reveal further glades.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.MapObjects;
using Rendania.Model.State;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;
using Debug = UnityEngine.Debug;

namespace Rendania.Services {
    public class GladesService : GameService, IGladesService {

        /// <summary>
        /// A field can be emitted more than once when it touches several cleared or revealed
        /// fields.
        /// </summary>
        public IObservable<Vector2Int> OnFieldMadeAccessible => fieldMadeAccessibleSubject;
        public IObservable<GladeState> OnGladeRevealed => gladeRevealedSubject;
        /// <summary>
        /// This is the world state's own list, and revealing a glade removes it from here, so no
        /// lookup in this class finds a glade that has already been revealed.
        /// </summary>
        public List<GladeState> Glades => Serviceable.StateService.World.glades;

        Subject<GladeState> gladeRevealedSubject = new Subject<GladeState>();
        Subject<Vector2Int> fieldMadeAccessibleSubject = new Subject<Vector2Int>();

        /// <summary>
        /// Both buffers are shared by every call to the neighbour helpers, so each returned array
        /// holds valid data only until the next call.
        /// </summary>
        private Vector2Int[] directionsCache = new Vector2Int[4];
        private Vector2Int[] directionsDiagonalCache = new Vector2Int[8];

        protected override IService[] GetDependencies() => new IService[] {
            Serviceable.MapGenerationService,
            Serviceable.StorageService,
        };

        /// <summary>
        /// The order matters: the starting glade is revealed and taken out of Glades first, so the
        /// traversability, danger and edge passes after it all skip that glade.
        /// </summary>
        protected override UniTask OnLoading() {
            RemoveInitialArea();
            Subscribe();
            SetNotTraversable();
            RecalcualteDangerLevels();
            MarkGladesEdges();
            return base.OnLoading();
        }

        void Subscribe() {
            Serviceable.ResourcesService.OnResourceRemoved
                .Subscribe(ReavelAdjacentFields)
                .AddTo(destroyDisposables);
        }

        void ReavelAdjacentFields(NaturalResource res) {
            ReavelAdjacentFields(res.Field);
        }

        /// <summary>
        /// Each orthogonal neighbour is either announced as accessible or, if it lies in a hidden
        /// glade, reveals that glade. The neighbours are copied before iterating because
        /// RevealGlade recurses into this method, which rewrites the shared directionsCache.
        /// </summary>
        void ReavelAdjacentFields(Vector2Int pos) {
            foreach (var p in GetAdjacentFields(pos).ToArray()) {
                // Once a glade is revealed it is gone from Glades, so a later neighbour in the
                // same glade falls through to the accessible branch instead of revealing it twice.
                if (IsGlade(p)) {
                    RevealGlade(GetGladeContaining(p));
                }
                else {
                    fieldMadeAccessibleSubject.OnNext(p);
                }
            }
        }


        Vector2Int[] GetAdjacentFields(Vector2Int pos) {
            directionsCache[0] = pos + Constants.Vector2IntLeft;
            directionsCache[1] = pos + Constants.Vector2IntRight;
            directionsCache[2] = pos + Constants.Vector2IntDown;
            directionsCache[3] = pos + Constants.Vector2IntUp;
            return directionsCache;
        }

        Vector2Int[] GetAdjacentAndDiagonalFields(Vector2Int pos) {
            directionsDiagonalCache[0] = pos + Constants.Vector2IntLeft;
            directionsDiagonalCache[1] = pos + Constants.Vector2IntRight;
            directionsDiagonalCache[2] = pos + Constants.Vector2IntDown;
            directionsDiagonalCache[3] = pos + Constants.Vector2IntUp;
            directionsDiagonalCache[4] = pos + Constants.Vector2IntUpLeft;
            directionsDiagonalCache[5] = pos + Constants.Vector2IntUpRight;
            directionsDiagonalCache[6] = pos + Constants.Vector2IntDownLeft;
            directionsDiagonalCache[7] = pos + Constants.Vector2IntDownRight;
            return directionsDiagonalCache;
        }

        /// <summary>
        /// Scans every glade and returns null when no glade contains pos.
        /// </summary>
        public GladeState GetGlade(Vector2Int pos) => Glades.Find(g => g.fields.Contains(pos));
        public bool IsGlade(Vector2Int pos) => Glades.Any(g => g.fields.Contains(pos));

        public string GetDebugGladeName(Vector2Int pos) {
            var exact = Glades.Find(g => g.fields.Contains(pos));
            if (exact != null) {
                return exact.model;
            }

            // The fallback takes a glade with any field under a Euclidean distance of 2, so it
            // matches direct and diagonal neighbours (about 1.41) but not fields two steps away in
            // a straight line (exactly 2).
            var almosExact = Glades.Find(g => g.fields.Any(p => Vector2Int.Distance(p, pos) < 2));
            if (almosExact != null) {
                return almosExact.model;
            }

            return GetText(Texts.NA);
        }
        
        
        /// <summary>
        /// The cascade ends because the glade is marked discovered and removed from Glades before
        /// its fields are walked, so the recursive calls can no longer find it.
        /// </summary>
        void RevealGlade(GladeState glade) {
            if (DebugModes.Assertions) {
                Assert.IsNotNull(glade);
                Assert.IsFalse(glade.wasDiscovered);
            }
            glade.wasDiscovered = true;

            Glades.Remove(glade);
            Serviceable.MapService.SetTraversable(glade.fields, true);
            UmarkGladesEdges(glade);
            SaveGladeRevealStats(glade);

            // The event fires before the cascade, so subscribers see this glade before any glade
            // it goes on to reveal.
            gladeRevealedSubject.OnNext(glade);
            foreach (var f in glade.fields) {
                ReavelAdjacentFields(f);
            }
        }

        void SaveGladeRevealStats(GladeState glade) {
            Serviceable.StatsService.GladeDiscovered(GetDangerLevel(glade));
        }

        GladeState GetGladeContaining(Vector2Int pos) => Glades.Find(g => g.fields.Contains(pos));

        void RemoveInitialArea() {
            // Reveals the glade that holds the main storage field, if there is one, which also
            // announces the fields around it.
            var glade = GetGladeContaining(Serviceable.StorageService.GetStorage().Field);
            if (glade != null) {
                RevealGlade(glade);
            }
        }

        void SetNotTraversable() {
            foreach (var glade in Glades) {
                Serviceable.MapService.SetTraversable(glade.fields, false);
            }
        }

        void RecalcualteDangerLevels() {
            foreach (var glade in Glades) {
                glade.dangerLevel = CalculateDangerLevel(glade);
            }
        }

        public bool IsInitialGlade(GladeState glade) => glade.fields.Contains(Serviceable.StorageService.GetStorage().Field);
        public bool IsNotInitialGlade(GladeState glade) => !IsInitialGlade(glade);

        public bool IsDangerous(GladeState glade) => GetDangerLevel(glade) >= DangerLevel.Dangerous;
        public bool IsForbidden(GladeState glade) => GetDangerLevel(glade) >= DangerLevel.Forbidden;

        public DangerLevel GetDangerLevel(GladeState glade) => glade.dangerLevel;

        /// <summary>
        /// The result is the highest danger level among the glade's relics, compared in enum order,
        /// and None when the glade has no relics.
        /// </summary>
        DangerLevel CalculateDangerLevel(GladeState glade) {
            var level = DangerLevel.None;
            foreach (var r in glade.relics) {
                var model = Serviceable.Settings.GetRelic(r.name);
                if (model.dangerLevel > level) {
                    level = model.dangerLevel;
                }
            }
            return level;
        }

        void MarkGladesEdges() {
            // This pass runs only when Serviceable.WasNotLoaded is true; otherwise the isGladeEdge
            // flags already held in each resource's state are left as they are.
            if (!Serviceable.WasNotLoaded) {
                return;
            }
            foreach (var glade in Glades) {
                foreach (var f in glade.fields) {
                    // All eight neighbours are checked, so resources that touch a glade only at a
                    // corner are flagged as well.
                    foreach (var neighbor in GetAdjacentAndDiagonalFields(f)) {
                        if (Serviceable.ResourcesService.HasNaturalResource(neighbor)) {
                            Serviceable.ResourcesService.GetNaturalResource(neighbor).State.isGladeEdge = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears the flag on every resource within one step of the revealed glade, diagonals
        /// included.
        /// </summary>
        void UmarkGladesEdges(GladeState glade) {
            foreach (var f in glade.fields) {
                foreach (var neighbor in GetAdjacentAndDiagonalFields(f)) {
                    if (Serviceable.ResourcesService.HasNaturalResource(neighbor)) {
                        Serviceable.ResourcesService.GetNaturalResource(neighbor).State.isGladeEdge = false;
                    }
                }
            }
        }

        public Vector2Int GetFieldInTheMiddle(GladeState glade) => GetFieldInTheMiddle(glade.fields);

        /// <summary>
        /// Returns the middle of the bounding box, rounded down by integer division: for fields
        /// (2,3), (5,3) and (4,7) the box runs from (2,3) to (5,7), giving ((2+5)/2, (3+7)/2) =
        /// (3,5).
        /// </summary>
        public Vector2Int GetFieldInTheMiddle(IEnumerable<Vector2Int> fields) {
            var (minX, minY) = (int.MaxValue, int.MaxValue);
            var (maxX, maxY) = (0, 0);
            foreach (var f in fields) {
                if (f.x < minX) {
                    minX = f.x;
                }
                if (f.x > maxX) {
                    maxX = f.x;
                }
                if (f.y < minY) {
                    minY = f.y;
                }
                if (f.y > maxY) {
                    maxY = f.y;
                }
            }
            return new Vector2Int((minX + maxX) / 2, (minY + maxY) / 2);
        }

        /// <summary>
        /// Euclidean grid distance from the glade's bounding-box middle to the centre of the main
        /// hearth.
        /// </summary>
        public float GetDistanceToOrigin(GladeState glade) => Vector2Int.Distance(GetFieldInTheMiddle(glade), Serviceable.BuildingsService.GetMainHearth().Center.ToGrid());

    }
}
