/*
 * Gives the tests handles on the live game's world services through the controller singletons,
 * plus scoped edits to its state that are each returned as an IDisposable whose Dispose restores
 * the saved values. WorldMapTests applies these edits with `using`, so they are undone in reverse
 * order at the end of each scope, and checks hex conversions, distances, reveal, paths,
 * playability and minimum difficulty against the loaded map. Because every test works on one
 * shared game, any edit that is not disposed would leak into later tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cysharp.Threading.Tasks;
using Rendania.Controller;
using Rendania.Model;
using Rendania.Services;
using Rendania.Services.World;
using Rendania.WorldMap;
using UnityEngine;
using Xunit;

namespace Rendania.Tests
{
    /// <summary>The loaded world map's services, and ways to put a rule's case on it and take it off again.</summary>
    static class World
    {
        public static Settings Settings => MainController.Instance.Settings;
        /// <summary>
        /// Each property reads the singletons again on every access, and the cast throws if the
        /// registered service is another implementation.
        /// </summary>
        public static WorldStateService StateService => (WorldStateService)MetaController.Instance.MetaServices.WorldStateService;
        public static WorldState State => StateService.WorldState;
        public static WorldMapService Map => (WorldMapService)WorldController.Instance.WorldServices.WorldMapService;
        public static WorldPathfindingService Paths => (WorldPathfindingService)WorldController.Instance.WorldServices.WorldPathfindingService;
        public static WorldSealsService Seals => (WorldSealsService)WorldController.Instance.WorldServices.WorldSealsService;
        /// <summary>
        /// Builds cube coordinates whose components sum to zero; for example Hex(2, -1) is (2, -1,
        /// -1).
        /// </summary>
        public static Vector3Int Hex(int x, int y) => new Vector3Int(x, y, -x - y);

        /// <summary>
        /// Creates an in-memory instance rather than an asset; its name is what the seal-state swap
        /// below refers to as "A".
        /// </summary>
        public static T Model<T>(string name) where T : ScriptableObject
        {
            var model = ScriptableObject.CreateInstance<T>();
            model.name = name;
            return model;
        }

        /// <summary>Sets a field of an object (a list of Settings' models with its name cache) until disposed.</summary>
        public static IDisposable Swap(object target, string field, object value, string cache = null)
        {
            var f = FieldOf(target, field);
            var c = cache == null ? null : FieldOf(target, cache);
            object old = f.GetValue(target), oldCache = c?.GetValue(target);
            f.SetValue(target, value);
            // The name cache is replaced with a new instance of its own type, made with the
            // parameterless constructor, while the old cache is kept so it can be restored.
            c?.SetValue(target, Activator.CreateInstance(c.FieldType));
            return new Undo(() => { f.SetValue(target, old); c?.SetValue(target, oldCache); });
        }

        static FieldInfo FieldOf(object target, string name)
        {
            // The loop has no end condition, so the field must be declared somewhere in the type
            // chain; otherwise t becomes null and GetField throws.
            for (var t = target.GetType(); ; t = t.BaseType)
                if (t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is { } f) return f;
        }

        /// <summary>
        /// Unlike Swap, this keeps no old value and cannot be undone.
        /// </summary>
        public static void Set(object target, string field, object value) => FieldOf(target, field).SetValue(target, value);

        /// <summary>The map with no modifiers, events or seals on it, until disposed.</summary>
        public static IDisposable NoObjects()
        {
            // The original collections are kept untouched and replaced by empty ones, so the undo
            // puts the same objects back.
            var (modifiers, events, seals) = (State.modifiers, State.worldEvents, State.seals);
            State.modifiers = new(); State.worldEvents = new(); State.seals = new();
            return new Undo(() => (State.modifiers, State.worldEvents, State.seals) = (modifiers, events, seals));
        }

        /// <summary>Towns added to the map, until disposed.</summary>
        public static IDisposable Towns(params (Vector3Int field, int year)[] towns)
        {
            // Each town's finishedYear is the given year; the tests order towns by it, with the
            // higher year counting as the newest.
            foreach (var t in towns) State.cities.Add(t.field, new WorldCityState { field = t.field, finishedYear = t.year });
            // Removes by field, so the undo also drops any entry at those fields that was added
            // later.
            return new Undo(() => { foreach (var t in towns) State.cities.Remove(t.field); });
        }

        /// <summary>The sealed biome as one that no generated field has (the data's sealed biome is the default one).</summary>
        public static IDisposable OwnSealedBiome() => Swap(Settings.worldConfig, "sealedBiome", Model<BiomeModel>("Sealed"));

        /// <summary>
        /// The tutorial phase set to the world's end; the world's and the meta's states, and the phase, put back and the
        /// world map loaded again when disposed.
        /// </summary>
        public static IDisposable KeptStates()
        {
            var meta = MetaController.Instance.MetaServices;
            var phase = meta.TutorialService.Phase.Value;
            // The snapshots are taken after this reset, so whatever the reset writes into the
            // states is part of what gets restored.
            meta.TutorialService.ResetTo(Rendania.Tutorial.Model.TutorialPhase.WorldEnd);
            var (world, state) = (JSON.ToJson(State), JSON.ToJson(meta.MetaStateService.State));
            return new Undo(() =>
            {
                // Fresh deserialized copies replace the private state objects, so no live object
                // still references the restored state.
                Set(StateService, "state", JSON.FromJson<WorldState>(world));
                Set(meta.MetaStateService, "state", JSON.FromJson<Model.State.MetaState>(state));
                meta.TutorialService.ResetTo(phase);
                // The map reload is started without being awaited, and Settle is called right
                // after it.
                MainController.Instance.LoadWorldMap().Forget();
                Host.Program.Settle();
            });
        }

        /// <summary>
        /// Dispose runs the action again on every call, so each scope must dispose it only once.
        /// </summary>
        sealed class Undo : IDisposable
        {
            readonly Action action;
            public Undo(Action action) => this.action = action;
            public void Dispose() => action();
        }
    }

    /// <summary>
    /// xUnit runs the tests of one collection one at a time against the shared GameFixture, which
    /// these state-mutating tests depend on.
    /// </summary>
    [Collection("Game")]
    public class WorldMapTests
    {
        /// <summary>
        /// Taking the fixture makes xUnit start the game before any test, even though the instance
        /// is unused.
        /// </summary>
        public WorldMapTests(GameFixture game) { }

        [Theory]
        [InlineData(0, 0)]
        [InlineData(3, -1)]
        [InlineData(-2, 4)]
        [InlineData(-5, 1)]
        public void HexCentresConvertBackToTheirHex(int x, int y)
        {
            var hex = World.Hex(x, y);
            // Each hex centre must convert back to its own cube coordinates.
            Vector2 world = hex.CubicToWorld();
            Assert.Equal(hex, world.WorldToCubic());
        }

        [Fact]
        public void APointRoundsToTheNearestHexFixingTheAxisWithTheLargestRoundingError()
        {
            var (q, r) = (0.49f, -0.69f);
            // The point lies at fractional (0.49, 0.2, -0.69); plain rounding gives (0, 0, -1),
            // which sums to -1, so the first axis, with the largest error of 0.49, is recomputed
            // as 1, giving (1, 0, -1).
            var point = new Vector2(WorldMapUtils.HexSize * 1.5f * q, WorldMapUtils.HexSize * (Mathf.Sqrt(3) / 2 * q + Mathf.Sqrt(3) * r));
            Assert.Equal(World.Hex(1, 0), point.WorldToCubic());
        }

        [Fact]
        public void CubicDistanceIsTheLargestAxisDifference()
        {
            // (2, -1, -1) to (-1, 1, 0) differs by 3, 2 and 1, and the largest difference is 3.
            Assert.Equal(3, World.Hex(2, -1).CubicDistanceTo(World.Hex(-1, 1)));
            Assert.Equal(3, World.Hex(1, -3).CubicDistanceToCenter());
        }

        [Fact]
        public void CapitalRevealsItsRangePlusRevealDistanceAndExtraOffsetWidensIt()
        {
            var config = World.Settings.worldConfig;
            // Hex(radius, -radius) lies exactly radius steps from the centre, and the next
            // diagonal field lies one step beyond it.
            int radius = config.revealDistance + config.capitalRange;
            Assert.True(World.Map.IsRevealed(World.Hex(radius, -radius)));
            Assert.False(World.Map.IsRevealed(World.Hex(radius + 1, -radius - 1)));
            Assert.True(World.Map.IsRevealed(World.Hex(radius + 1, -radius - 1), 1));
        }

        [Fact]
        public void OnlyTheNewestTownGetsTheEmbarkRangeOnItsVision()
        {
            var (older, newest) = (World.Hex(4, -4), World.Hex(-4, 4));
            using var towns = World.Towns((older, 1), (newest, 2));
            // Disposed before the towns, so the range is reset first and the towns are removed
            // last.
            using var range = World.Swap(World.State.effects, "bonusEmbarkRange", 1);
            Assert.Equal(newest, World.Map.FindLastTown().field);
            // The newest town reveals three steps out while the older town reaches only two, so
            // the bonus step applies only to the newest town.
            Assert.True(World.Map.IsRevealed(newest + new Vector3Int(0, -3, 3)));
            Assert.False(World.Map.IsRevealed(older + new Vector3Int(0, 3, -3)));
            Assert.True(World.Map.IsRevealed(older + new Vector3Int(0, 2, -2)));
        }

        [Fact]
        public void LastTownIsTheCapitalWhileNoOtherTownStands()
            => Assert.Equal(Vector3Int.zero, World.Map.FindLastTown().field);

        [Fact]
        public void EmbarkRangeFromTheCapitalIsOneStepLonger()
        {
            int range = World.Map.GetDistanceToStartTown(World.Hex(1, -1));
            Assert.Equal(World.Settings.worldConfig.maxDistanceToStartTown, range);
            // The field beside the capital gets the configured maximum, and the capital itself
            // gets one more.
            Assert.Equal(range + 1, World.Map.GetDistanceToStartTown(Vector3Int.zero));
        }

        [Fact]
        public void InRangeCountsStepsAroundBlockedFieldsStrictlyBelowTheRange()
        {
            using var clear = World.NoObjects();
            WorldField capital = World.Map.GetField(Vector3Int.zero), target = World.Map.GetField(World.Hex(2, -2));
            // The target is two steps away, and the check passes with a range of 3 but fails with
            // 2, so the step count must be strictly below the range.
            Assert.True(World.Paths.InRange(capital, target, 3));
            Assert.False(World.Paths.InRange(capital, target, 2));
            // (1, -1, 0) is the only field on a two-step path, so blocking it forces a three-step
            // detour that needs a range of 4.
            using var blocked = World.Swap(World.StateService.GetField(World.Hex(1, -1)), "blocked", true);
            Assert.False(World.Paths.InRange(capital, target, 3));
            Assert.True(World.Paths.InRange(capital, target, 4));
        }

        [Fact]
        public void PathsNeitherEnterObjectsNorHiddenFields()
        {
            WorldField capital = World.Map.GetField(Vector3Int.zero);
            // This relies on the loaded map having at least one modifier; First throws otherwise.
            var modifier = World.State.modifiers.Keys.First();
            Assert.False(World.Paths.InRange(capital, World.Map.GetField(modifier), 10));
            var hidden = World.State.fields.Keys.First(f => f.CubicDistanceToCenter() == 4 && !World.StateService.HasSeal(f));
            Assert.False(World.Map.IsRevealed(hidden));
            using var clear = World.NoObjects();
            Assert.True(World.Paths.InRange(capital, World.Map.GetField(modifier), 10));
            // Clearing objects makes the modifier's field reachable, while an unrevealed ring-4
            // field without a seal stays unreachable.
            Assert.False(World.Paths.InRange(capital, World.Map.GetField(hidden), 10));
        }

        [Fact]
        public void OnlyRevealedFieldsFreeOfCitiesAndObjectsArePlayable()
        {
            var free = World.State.fields.Keys.First(f => f.CubicDistanceToCenter() == 2 && !World.StateService.HasAnyObject(World.State.fields[f]));
            Assert.True(World.Map.IsPlayable(free));
            Assert.False(World.Map.IsPlayable(World.Hex(1, 0)));
            Assert.False(World.Map.IsPlayable(World.State.modifiers.Keys.First()));
            Assert.False(World.Map.IsPlayable(World.State.worldEvents.Keys.First()));
            Assert.False(World.Map.IsPlayable(World.State.fields.Keys.First(f => f.CubicDistanceToCenter() == 4)));
            Assert.False(World.Map.IsPlayable(World.Hex(9, -9)));
            // Adding a town makes the otherwise free field unplayable.
            using var town = World.Towns((free, 1));
            Assert.False(World.Map.IsPlayable(free));
        }

        [Fact]
        public void MinDifficultyIsTheFirstSealRingCoveringTheFieldOrTheLastOrTheNearbySeals()
        {
            DifficultyModel inner = World.Model<DifficultyModel>("Inner"), outer = World.Model<DifficultyModel>("Outer");
            var seals = new[] { World.Model<WorldSealModel>("A"), World.Model<WorldSealModel>("B") };
            (seals[0].range, seals[0].difficulty, seals[1].range, seals[1].difficulty) = (1, inner, 2, outer);
            using var swap = World.Swap(World.Settings, "worldSeals", seals, "worldSealsCache");
            int offset = World.Settings.worldConfig.ringsOfDifficultySealsOffset;
            WorldField Field(int d) => World.Map.GetField(World.Hex(d, -d));
            using (World.OwnSealedBiome())
            {
                Assert.Same(inner, World.Map.GetMinDifficultyFor(Field(1 + offset)));
                Assert.Same(outer, World.Map.GetMinDifficultyFor(Field(2 + offset)));
                // A field past the last ring falls back to the outermost ring's difficulty.
                Assert.Same(outer, World.Map.GetMinDifficultyFor(Field(3 + offset)));
            }
            var sealField = World.State.seals.Keys.First();
            // The seal state stores its model by name, so "A" points this seal at the inner
            // difficulty.
            using var seal = World.Swap(World.State.seals[sealField], "model", "A");
            Assert.Same(inner, World.Map.GetMinDifficultyFor(World.Map.GetField(sealField)));
        }
    }
}
