/*
 * Tests the world generator and the draws made for revealed fields, on the shared game. The map
 * tests build a WorldGenerator from the world config's generation model, or from a Crowded model
 * with no biome rules and fixed object counts. They generate one or more seeds and check the field
 * count, determinism, placement distances and seal pairs. The draw tests swap the settings'
 * modifier or event lists, clear the placed objects and swap the cycle's seen lists in using
 * scopes, so each draw sees only the models the test names. Those swaps are disposed when each
 * method ends.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Model;
using Rendania.Model.Effects;
using Rendania.Model.WorldEvents;
using Rendania.Services.World.DynamicGeneration;
using Rendania.WorldMap;
using Rendania.WorldMap.Controllers.Generator;
using Rendania.WorldMap.Model;
using UnityEngine;
using Xunit;

namespace Rendania.Tests
{
    /// <summary>
    /// Being in the Game collection gives this class the shared GameFixture, and xUnit does not run
    /// it in parallel with the other classes in that collection.
    /// </summary>
    [Collection("Game")]
    public class WorldGenerationTests
    {
        /// <summary>
        /// The fixture is taken only so that xUnit injects the shared game; nothing is kept from
        /// it.
        /// </summary>
        public WorldGenerationTests(GameFixture game) { }

        /// <summary>
        /// The settings' own generation model, which these tests only read; tests that need other
        /// values build a model of their own.
        /// </summary>
        static WorldGenerationModel DataModel => World.Settings.worldConfig.generationModel;

        static WorldGenerationModel Crowded()
        {
            // A new model that takes the data model's size and default biome. With no biome rules,
            // every field keeps the default biome. Both components of each object amount are set
            // to 20 and 2, so the spacing rules are checked on a map with many objects.
            var model = World.Model<WorldGenerationModel>("Crowded");
            (model.size, model.defaultBiome, model.biomesRules) = (DataModel.size, DataModel.defaultBiome, new BiomeGenerationRule[0]);
            (model.modifiersAmount, model.eventsAmount) = (new Vector2Int(20, 20), new Vector2Int(2, 2));
            return model;
        }

        [Fact]
        public void MapFillsTheHexagonOfTheModelsSizeAroundTheCapital()
        {
            // For a radius of n, the hexagon holds 1 + 6 * (1 + ... + n) = 3n(n+1) + 1 fields; for
            // example, n = 3 gives 37.
            var fields = new WorldGenerator(DataModel, 7).GenerateNewMap().fields;
            int n = DataModel.size;
            Assert.Equal(3 * n * (n + 1) + 1, fields.Count);
            // Cubic coordinates always sum to zero, and no field may lie farther than the size
            // from the capital.
            Assert.All(fields.Keys, f => Assert.True(f.x + f.y + f.z == 0 && f.CubicDistanceToCenter() <= n));
            Assert.True(fields[Vector3Int.zero].hasStaticName);
        }

        [Fact]
        public void SameSeedGivesTheSameMap()
        {
            // The two Crowded models are separate instances with equal values, so only the seed,
            // 11, is shared.
            WorldGenerationResult a = new WorldGenerator(Crowded(), 11).GenerateNewMap(), b = new WorldGenerator(Crowded(), 11).GenerateNewMap();
            Assert.Equal(a.seals.Keys, b.seals.Keys);
            Assert.Equal(a.modifiers.Keys, b.modifiers.Keys);
            Assert.Equal(a.events.Keys, b.events.Keys);
        }

        [Fact]
        public void ObjectsStayInTheirBandOffTheCapitalAndApartFromEachOtherAndFromSeals()
        {
            // The band is the loosest one: the smallest minimum and the largest maximum over all
            // modifiers and events, so each object is checked against the union of their bands.
            int capital = World.Settings.worldConfig.capitalRange;
            int min = System.Math.Min(World.Settings.modifiers.Min(m => m.GetMinDistance()), World.Settings.worldEvents.Min(e => e.GetMinDistance()));
            int max = System.Math.Max(World.Settings.modifiers.Max(m => m.GetMaxDistance()), World.Settings.worldEvents.Max(e => e.GetMaxDistance()));
            for (int seed = 1; seed <= 10; seed++)
            {
                var map = new WorldGenerator(Crowded(), seed).GenerateNewMap();
                var objects = map.modifiers.Keys.Concat(map.events.Keys).ToList();
                Assert.True(map.modifiers.Count > 1 && map.events.Count > 0);
                foreach (var o in objects)
                {
                    Assert.True(o.CubicDistanceToCenter() > capital && o.CubicDistanceToCenter() >= min && o.CubicDistanceToCenter() <= max, $"{o} seed {seed}");
                    // A distance of 1 is adjacency, so no two objects may touch; the check against
                    // seals requires a gap of at least 3.
                    Assert.All(objects.Where(p => p != o), p => Assert.True(p.CubicDistanceTo(o) > 1, $"{o} next to {p}"));
                    Assert.All(map.seals.Keys, s => Assert.True(s.CubicDistanceTo(o) > 2, $"{o} near seal {s}"));
                }
            }
        }

        [Fact]
        public void EachContractedSealIsPlacedTwiceOppositeOnItsRing()
        {
            // The expected count is two fields for each seal in the meta state's contracted list.
            var contracted = Rendania.Controller.MetaController.Instance.MetaServices.MetaStateService.Gameplay.contractedSeals;
            for (int seed = 1; seed <= 5; seed++)
            {
                var seals = new WorldGenerator(DataModel, seed).GenerateNewMap().seals;
                Assert.Equal(2 * contracted.Count, seals.Count);
                foreach (var group in seals.Values.GroupBy(s => s.model))
                {
                    int range = World.Settings.GetWorldSeal(group.Key).range;
                    // First and Last name the pair's two fields, and the next assertion requires
                    // there to be exactly two. Both lie at the seal's range from the capital and 2
                    // * range apart, which puts them opposite each other on that ring.
                    var (a, b) = (group.First().field, group.Last().field);
                    Assert.Equal(2, group.Count());
                    Assert.Equal((range, range, 2 * range), (a.CubicDistanceToCenter(), b.CubicDistanceToCenter(), a.CubicDistanceTo(b)));
                }
            }
        }

        [Fact]
        public void LaterBiomeRulesOverwriteFromTheirMinDistanceAndObjectsAvoidBiomesWithoutModifiers()
        {
            var (near, far) = (World.Model<BiomeModel>("Near"), World.Model<BiomeModel>("Far"));
            // Near forbids modifiers, so the objects are expected to land only in Far fields.
            near.canHaveModifier = false;
            var model = Crowded();
            // With both thresholds at -1, the test expects each rule to cover every field from its
            // distance on. Far comes later, so it overwrites Near from distance 3: fields at
            // distance 2 are Near, fields at 3 or more are Far, and nearer ones keep the default
            // biome.
            model.biomesRules = new[]
            {
                new BiomeGenerationRule { biome = near, minDistanceFromCapital = 2, generationTreshold = -1 },
                new BiomeGenerationRule { biome = far, minDistanceFromCapital = 3, generationTreshold = -1 },
            };
            // The two test biomes are appended to the settings' biomes for the scope of the using,
            // with its cache field named alongside.
            using var biomes = World.Swap(World.Settings, "biomes", World.Settings.biomes.Append(near).Append(far).ToArray(), "biomesCache");
            var map = new WorldGenerator(model, 3).GenerateNewMap();
            // Each seal field and its neighbours in every cubic direction are left out of the
            // biome check below.
            var sealed_ = map.seals.Keys.SelectMany(s => Constants.CubicDirections.Select(d => s + d).Append(s)).ToHashSet();
            foreach (var f in map.fields.Values.Where(f => !sealed_.Contains(f.field)))
            {
                int d = f.field.CubicDistanceToCenter();
                Assert.Equal(d >= 3 ? "Far" : d == 2 ? "Near" : model.defaultBiome.Name, f.biome);
            }
            Assert.NotEmpty(map.modifiers);
            Assert.All(map.modifiers.Keys.Concat(map.events.Keys), o => Assert.Equal("Far", map.fields[o].biome));
        }

        // ---- the modifier drawn for a field once it is revealed ----

        static readonly Vector3Int Field = World.Hex(2, -2);

        /// <summary>
        /// Builds a modifier with one break-time-rate effect. Its sign marks the effect: -1 when
        /// positive, 1 when negative. It has a single distance band from..to with the given weight
        /// and no exclusions.
        /// </summary>
        static ModifierModel Modifier(string name, int weight, bool positive = true, int from = 0, int to = 9)
        {
            var m = World.Model<ModifierModel>(name);
            var effect = World.Model<VillagersBreakTimeRateEffectModel>(name + "Effect");
            (effect.amount, m.effect) = (positive ? -1 : 1, effect);
            World.Set(m, "ranges", new[] { new ModifierModel.ModifierRange { range = new Vector2Int(from, to), weight = weight } });
            (m.toExclude, m.excludeNearBiomes) = (new ModifierModel[0], new BiomeModel[0]);
            return m;
        }

        /// <summary>Draws a modifier for Field with only these modifiers in the settings, and the given ones placed around.</summary>
        static string Draw(ModifierModel[] models, List<string> seen = null, WorldGenerationModel generation = null, params (Vector3Int at, string model)[] placed)
        {
            // The settings hold only the given models for the draw; the cycle's seen list is the
            // caller's list, or a new empty one.
            using var settings = World.Swap(World.Settings, "modifiers", models, "modifiersCache");
            using var clear = World.NoObjects();
            using var seenSwap = World.Swap(World.State.cycle, "seenModifiers", seen ?? new List<string>());
            // The given objects are added after NoObjects has cleared the modifiers, so they are
            // the only ones placed near Field.
            foreach (var p in placed) World.State.modifiers.Add(p.at, new WorldModifierState { field = p.at, model = p.model });
            return new WorldModifiersGenerator().GetNextModifier(generation ?? DataModel, Field).Name;
        }

        [Fact]
        public void SeenModifiersAreSkippedUntilAllHaveBeenSeenThenTheListStartsOver()
        {
            var models = new[] { Modifier("A", 1000), Modifier("B", 1) };
            var seen = new List<string> { "A" };
            // A is already seen, so B is drawn despite its weight of 1, and the draw appends it to
            // the seen list.
            Assert.Equal("B", Draw(models, seen));
            Assert.Equal(new[] { "A", "B" }, seen);
            // Once every model is seen, the list starts over: the heavy A wins, and the list is
            // left holding A alone.
            Assert.Equal("A", Draw(models, seen));
            Assert.Equal(new[] { "A" }, seen);
        }

        [Fact]
        public void AModifierTwoStepsAwayExcludesItselfAndTheModifiersThatExcludeIt()
        {
            var (a, b) = (Modifier("A", 1000), Modifier("B", 1000));
            b.toExclude = new[] { a };
            // A sits two steps from Field. That excludes A itself, and it excludes B because B
            // lists A in toExclude, which leaves only C.
            Assert.Equal("C", Draw(new[] { a, b, Modifier("C", 1) }, null, null, (Field + new Vector3Int(2, -1, -1), "A")));
        }

        [Fact]
        public void ModifiersExcludedNearANeighboursBiomeAreNotDrawn()
        {
            var a = Modifier("A", 1000);
            // A excludes the biome of Field's neighbour in the first cubic direction.
            a.excludeNearBiomes = new[] { World.Settings.GetBiome(World.State.fields[Field + Constants.CubicDirections[0]].biome) };
            Assert.Equal("B", Draw(new[] { a, Modifier("B", 1) }));
        }

        [Fact]
        public void ModifiersOffTheWorldMapOrOutOfTheirDistanceBandsAreNotDrawn()
        {
            var offMap = Modifier("OffMap", 1000);
            offMap.isOnWorldMap = false;
            Assert.Equal("B", Draw(new[] { offMap, Modifier("B", 1) }));
            // Far's band starts at 3, and the test expects Field to lie nearer. With B marked
            // seen, Far is the only unseen model, yet B is still drawn.
            Assert.Equal("B", Draw(new[] { Modifier("Far", 1000, from: 3), Modifier("B", 1) }, new List<string> { "B" }));
        }

        [Fact]
        public void NegativeEffectsTakeTheNegativeWeightOffsetAndPositiveOnesThePositive()
        {
            var generation = World.Model<WorldGenerationModel>("Offsets");
            // An offset of -1000 takes Bad's weight of 1000 down to nothing, so only Good can be
            // drawn.
            generation.negativeModifiersWeightOffset = -1000;
            Assert.Equal("Good", Draw(new[] { Modifier("Good", 1), Modifier("Bad", 1000, positive: false) }, null, generation));
        }

        [Fact]
        public void ARevealedModifierIsDrawnOnceAndKept()
        {
            using var settings = World.Swap(World.Settings, "modifiers", new[] { Modifier("A", 1), Modifier("B", 1) }, "modifiersCache");
            using var clear = World.NoObjects();
            using var seen = World.Swap(World.State.cycle, "seenModifiers", new List<string>());
            // The state has a field but no model, so the first call below has to draw one.
            World.State.modifiers.Add(Field, new WorldModifierState { field = Field });
            string drawn = World.StateService.GetRevealedModifier(Field).model;
            Assert.Equal(drawn, World.State.modifiers[Field].model);
            Assert.Equal(drawn, World.StateService.GetRevealedModifier(Field).model);
            // The second call returned the stored model without drawing again, so the seen list
            // grew only once.
            Assert.Single(World.State.cycle.seenModifiers);
        }

        [Fact]
        public void RevealedEventsSkipSeenOnesUntilAllHaveBeenSeenAndKeepTheirDraw()
        {
            // The events have no options and a single band from 0 to 9, so only the seen list and
            // the weight decide the draw.
            WorldEventModel Event(string name, int weight)
            {
                var e = World.Model<WorldEventModel>(name);
                World.Set(e, "ranges", new[] { new WorldEventModel.WorldEventRange { range = new Vector2Int(0, 9), weight = weight } });
                e.options = new WorldEventLogic[0];
                return e;
            }
            using var settings = World.Swap(World.Settings, "worldEvents", new[] { Event("A", 1000), Event("B", 1) }, "worldEventsCache");
            using var clear = World.NoObjects();
            using var seen = World.Swap(World.State.cycle, "seenEvents", new List<string> { "A" });
            var other = World.Hex(-2, 2);
            World.State.worldEvents.Add(Field, new WorldEventState { field = Field });
            World.State.worldEvents.Add(other, new WorldEventState { field = other });
            Assert.Equal("B", World.StateService.GetRevealedEvent(Field).model);
            // A repeated call for Field keeps B; once B is added, every event has been seen, so
            // other's draw starts the list over and gets A.
            Assert.Equal("B", World.StateService.GetRevealedEvent(Field).model);
            Assert.Equal("A", World.StateService.GetRevealedEvent(other).model);
            Assert.Equal(new[] { "A" }, World.State.cycle.seenEvents);
        }
    }
}
