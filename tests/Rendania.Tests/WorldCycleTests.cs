/*
 * Tests seal rewards, seal lookup, the generation model and years per cycle, the world save round
 * trip and the end of a cycle, all against the shared game of the "Game" collection. Most changes
 * to settings, cycle or meta state go through World.Swap or similar helpers held in using
 * declarations, so what they return is disposed when each test ends. Currencies builds throwaway
 * currency models with chosen rates, which the reward facts swap into the settings.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rendania.Controller;
using Rendania.Model;
using Rendania.Services;
using Rendania.WorldMap;
using Rendania.WorldMap.Model;
using UniRx;
using UnityEngine;
using Xunit;

namespace Rendania.Tests
{
    [Collection("Game")]
    public class WorldCycleTests
    {
        /// <summary>
        /// Takes the game fixture only so the shared game exists before these tests; the argument
        /// is not kept.
        /// </summary>
        public WorldCycleTests(GameFixture game) { }

        static IMetaStateService Meta => MetaController.Instance.MetaServices.MetaStateService;
        static CycleState Cycle => World.State.cycle;

        /// <summary>
        /// One currency model per rate, named by index: Currencies(1, 4) gives Currency0 at rate 1
        /// and Currency1 at rate 4.
        /// </summary>
        static MetaCurrencyModel[] Currencies(params int[] rates) => rates.Select((rate, i) =>
        {
            var currency = World.Model<MetaCurrencyModel>("Currency" + i);
            currency.metaValueRate = rate;
            return currency;
        }).ToArray();

        [Fact]
        public void FragmentsValueIsSplitEvenlyOverCurrenciesAndDividedByEachRate()
        {
            using var currencies = World.Swap(World.Settings, "metaCurrencies", Currencies(1, 4), "metaCurrenciesCache");
            using var fragments = World.Swap(Cycle, "sealFragments", 5);
            // The fragments' value is split evenly over the two currencies: if metaValueForSeal
            // were 10, value would be 5 × 10 / 2 = 25, Currency0 at rate 1 would get 25 and
            // Currency1 at rate 4 would get RoundToInt(6.25) = 6.
            int value = 5 * World.Settings.worldConfig.metaValueForSeal / 2;
            var rewards = World.Seals.GetCycleRewardsForFragments();
            Assert.Equal(new[] { value, Mathf.RoundToInt(value / 4f) }, rewards.Select(r => r.amount));
        }

        [Fact]
        public void AWonSealPaysTheCyclesCurrenciesTimesItsMultiplierRoundedUp()
        {
            var seal = World.Settings.worldSeals[0];
            using var multiplier = World.Swap(seal, "rewardsMultiplier", 1.5f);
            using var earned = World.Swap(Meta.Economy, "currentCycleMetaCurrencies", new Dictionary<string, int> { ["Currency0"] = 7 });
            using var tried = World.Swap(Cycle, "sealTried", seal.Name);
            // With only sealTried set, no seal counts as finished and no seal reward is given.
            Assert.Empty(World.Seals.GetCycleRewardsForSeal());
            using var won = World.Swap(Cycle, "sealWon", true);
            Assert.Same(seal, World.Seals.GetSealFinishedThisCycle());
            // 7 earned times the multiplier 1.5 is 10.5, which rounds up to 11.
            Assert.Equal(11, World.Seals.GetCycleRewardsForSeal().Single().amount);
        }

        [Fact]
        public void ASealIsAffordableFromItsMinimumFragments()
        {
            var seal = World.Model<WorldSealModel>("Seal");
            seal.minFragmentsToStart = 3;
            using var fragments = World.Swap(Cycle, "sealFragments", 3);
            Assert.True(World.Seals.CanAffordSeal(seal));
            // One fragment below the minimum is not enough.
            Cycle.sealFragments = 2;
            Assert.False(World.Seals.CanAffordSeal(seal));
        }

        [Fact]
        public void NearbySealIsTheFieldsOwnThenANeighboursAndNoneThrows()
        {
            using var clear = World.NoObjects();
            // own holds the first seal and next is its neighbour in the first cubic direction. The
            // second lookup is one step further from next; that field has no seal of its own, so
            // the lookup finds next's.
            var (own, next) = (World.Hex(2, -2), World.Hex(2, -2) + Constants.CubicDirections[0]);
            World.State.seals.Add(own, new WorldSealState { field = own, model = World.Settings.worldSeals[0].Name });
            // Adds "Other" to the settings so the name stored on next matches a seal model.
            using var seals = World.Swap(World.Settings, "worldSeals", new[] { World.Settings.worldSeals[0], World.Model<WorldSealModel>("Other") }, "worldSealsCache");
            World.State.seals.Add(next, new WorldSealState { field = next, model = "Other" });
            Assert.Same(World.Settings.worldSeals[0], World.StateService.GetNearbySeal(own));
            Assert.Equal("Other", World.StateService.GetNearbySeal(next + Constants.CubicDirections[0]).Name);
            // A field with no seal on it or beside it makes the lookup throw rather than return
            // null.
            Assert.ThrowsAny<System.Exception>(() => World.StateService.GetNearbySeal(World.Hex(-3, 3)));
        }

        [Fact]
        public void AWonSealGivesItsGenerationModelAndBonusYears()
        {
            var seal = World.Settings.worldSeals[0];
            // Before highestWonSeal is set, the config's own generation model is used.
            Assert.Same(World.Settings.worldConfig.generationModel, World.StateService.GetGenerationModel());
            using var model = World.Swap(seal, "worldGenerationModel", World.Model<WorldGenerationModel>("AfterSeal"));
            using var bonus = World.Swap(seal, "bonusYearsPerCycle", 2);
            using var highest = World.Swap(Meta.Stats, "highestWonSeal", seal.Name);
            Assert.Same(seal.worldGenerationModel, World.StateService.GetGenerationModel());
            // The highest won seal's 2 bonus years are added to the base years in a cycle.
            Assert.Equal(World.Settings.worldConfig.baseYearsInCycle + 2, World.StateService.CalculateYearsInCycle());
        }

        [Fact]
        public void SavedWorldStateReadsBackWithItsFieldsTownsAndObjects()
        {
            var town = World.Hex(-2, 1);
            using var towns = World.Towns((town, 3));
            World.StateService.SaveState();
            // The saved file is read back from the profile folder through the saves service,
            // blocking on the async read.
            var path = Path.Combine(MainController.Instance.AppServices.ProfilesService.GetFolderPath(), WorldStateService.WorldMapSaveFileName);
            var read = MainController.Instance.AppServices.SavesIOService.Get<WorldState>(path, "world").GetAwaiter().GetResult();
            Assert.Equal(World.State.seed, read.seed);
            Assert.Equal(World.State.fields.Keys, read.fields.Keys);
            Assert.Equal(World.State.fields.Values.Select(f => f.biome), read.fields.Values.Select(f => f.biome));
            Assert.Equal(World.State.seals.Values.Select(s => (s.field, s.model)), read.seals.Values.Select(s => (s.field, s.model)));
            Assert.Equal(World.State.modifiers.Keys, read.modifiers.Keys);
            Assert.Equal(World.State.worldEvents.Keys, read.worldEvents.Keys);
            // The finished year of 3 passed to World.Towns comes back from the file.
            Assert.Equal(3, read.cities[town].finishedYear);
        }

        [Fact]
        public void CycleEndKeepsOnlyTheCapitalResetsTheSealsPaysAndRegeneratesTheMap()
        {
            // A playable field two steps from the center is made a town, so the cycle end has a
            // town besides the capital to remove.
            var town = World.State.fields.Keys.First(f => f.CubicDistanceToCenter() == 2 && World.Map.IsPlayable(f));
            World.Map.SetAsCity(town, 10, 10);
            var oldTownField = World.State.fields[town];
            using var currencies = World.Swap(World.Settings, "metaCurrencies", Currencies(1), "metaCurrenciesCache");
            (Cycle.sealFragments, Cycle.sealTried, Cycle.sealWon) = (3, World.Settings.worldSeals[0].Name, true);
            using var highest = World.Swap(Meta.Stats, "highestWonSeal", World.Settings.worldSeals[0].Name);
            // Seed and balance before the new cycle, to compare with afterwards.
            int seed = World.State.seed, balance = Meta.Economy.metaCurrencies.GetValueOrDefault("Currency0");
            var phases = new List<CycleEndPhase>();
            // Records each cycle-end phase; the test then runs frames until CycleEnded arrives,
            // within 100 frames.
            using var listen = WorldController.Instance.WorldServices.WorldBlackboardService.OnCycleEndPhase.Subscribe(phases.Add);

            World.Map.DebugForceNewCycle();
            Assert.True(Engine.RunUntil(() => phases.Contains(CycleEndPhase.CycleEnded), 100));

            // Only the center, Vector3Int.zero, is left among the cities.
            Assert.Equal(new[] { Vector3Int.zero }, World.State.cities.Keys);
            Assert.NotEqual(seed, World.State.seed);
            Assert.Equal((0, null, false), (Cycle.sealFragments, Cycle.sealTried, Cycle.sealWon));
            // With one currency at rate 1 and 3 fragments, the balance rises by 3 ×
            // metaValueForSeal.
            Assert.Equal(balance + 3 * World.Settings.worldConfig.metaValueForSeal, Meta.Economy.metaCurrencies["Currency0"]);
            Assert.Equal(World.State.fields.Count, World.Map.FieldsMap.Count);
            // The regenerated map gives the town's field a new state object, and each field in the
            // map's view points at the state's own field object.
            Assert.NotSame(oldTownField, World.State.fields[town]);
            Assert.All(World.State.fields, f => Assert.Same(f.Value, World.Map.FieldsMap[f.Key].State));
        }
    }
}
