/*
 * Builds a biome's starting seasonal effects so that their summed difficulty cost matches the
 * difficulty's budget. CreateInitialEffects must run first, because it loads the biome's seasons
 * config that every later step reads. Outside the debug override, the config is split into
 * positive and negative pools filtered by cost range. The generator then draws 100 random sets of
 * the requested sizes and keeps the first set whose costs sum exactly to the budget, falling back
 * to the first drawn set otherwise. One static perk from the config is appended when the config
 * lists any.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Services;

namespace Rendania.WorldMap.Conditions
{
    public class SeasonalEffectsGenerator : Serviceable
    {
        private readonly BiomeModel biome;
        private List<RandomEffect> positiveEffects;
        private List<RandomEffect> negativeEffects;
        /// <summary>
        /// Holds every drawn candidate in draw order; GetFirstMatchingSet scans from the start, so
        /// an earlier draw wins over a later one with the same sum.
        /// </summary>
        private readonly List<IEnumerable<RandomEffect>> randomSets = new();
        /// <summary>
        /// Number of candidate sets drawn; the fallback's First call needs at least one set to
        /// exist.
        /// </summary>
        private int tries = 100;

        private SeasonsConfig config;
        private DifficultyModel difficulty;


        public SeasonalEffectsGenerator(BiomeModel biome, DifficultyModel difficulty)
        {
            this.biome = biome;
            this.difficulty = difficulty;
        }


        public List<SeasonalEffect> CreateInitialEffects()
        {
            PrepareConfigs();

            // The debug path returns before any pools are built, so debug effects skip cost
            // filtering, set sizes and the static perk.
            if (ShouldUseDebugEffects())
            {
                return CreateDebugEffects();
            }

            CacheFields();
            CreateRandomSets();

            return AddStaticEffects(GetFirstMatchingSet());
        }


        public List<SeasonalEffect> AddStaticEffects(List<SeasonalEffect> effects)
        {
            if (config.simpleStaticEffects.Length > 0)
                effects.Add(
                    new SeasonalEffect(
                        config.simpleStaticEffects.RandomElement().Name,
                        SeasonEffectType.SimplePerk
                    )
                );
            return effects;
        }

        private List<SeasonalEffect> GetFirstMatchingSet()
        {
            foreach (var s in randomSets)
            {
                // Example: with a budget of 5 and drawn costs 2, 1, 1 and 1 the sum is 5 and this
                // set is returned; a set summing to 4 or 6 is passed over, as only an exact match
                // counts.
                var diff = s.Sum(s => s.cost);
                if (diff == difficulty.difficultyBudget) return SetToEffects(s);
            }

            // Reached when none of the drawn sets hits the budget exactly; the first draw is used
            // regardless of its cost.
            Log.Error("Seasonal effects generation failed! Effects will be randomized.");
            return SetToEffects(randomSets.First());
        }

        private List<SeasonalEffect> SetToEffects(IEnumerable<RandomEffect> set)
            => set.Select(s => new SeasonalEffect(s.name, s.type)).ToList();


        /// <summary>
        /// Simple effects enter a pool only if their effect can be drawn, while conditional effects
        /// need only the matching sign and cost range; both kinds share one pool per sign, so a
        /// draw can mix them.
        /// </summary>
        private void CacheFields()
        {
            positiveEffects = config.simpleEffects
                .Where(s => s.effect.IsPositive && IsCostInRange(s) && s.effect.CanBeDrawn())
                .Select(ToRandomEffect)
                .Concat(
                    config.conditionalEffects
                        .Where(s => s.isPositive && IsCostInRange(s))
                        .Select(ToRandomEffect)
                )
                .ToList();

            negativeEffects = config.simpleEffects
                .Where(s => !s.effect.IsPositive && IsCostInRange(s) && s.effect.CanBeDrawn())
                .Select(ToRandomEffect)
                .Concat(
                    config.conditionalEffects
                        .Where(s => !s.isPositive && IsCostInRange(s))
                        .Select(ToRandomEffect)
                )
                .ToList();
        }

        private void PrepareConfigs()
        {
            config = biome.seasons;
        }

        /// <summary>
        /// Both bounds are inclusive: with min 1 and max 3, costs 1, 2 and 3 pass, while 0 and 4 do
        /// not.
        /// </summary>
        private bool IsCostInRange(ConditionalSeasonalEffectModel effect)
            => effect.difficultyCost >= difficulty.minEffectCost
               && effect.difficultyCost <= difficulty.maxEffectCost;

        private bool IsCostInRange(SimpleSeasonalEffectModel effect)
            => effect.difficultyCost >= difficulty.minEffectCost
               && effect.difficultyCost <= difficulty.maxEffectCost;

        private RandomEffect ToRandomEffect(SimpleSeasonalEffectModel effect)
            => new()
            {
                cost = effect.difficultyCost,
                name = effect.Name,
                type = SeasonEffectType.SimplePerk
            };

        private RandomEffect ToRandomEffect(ConditionalSeasonalEffectModel effect)
            => new()
            {
                cost = effect.difficultyCost,
                name = effect.Name,
                type = SeasonEffectType.Conditional
            };


        private void CreateRandomSets()
        {
            for (int i = 0; i < tries; i++)
            {
                randomSets.Add(CreateRandomSet());
            }
        }

        /// <summary>
        /// Take yields fewer items when a pool is smaller than the requested count, so such a set
        /// comes out short and its cost sum drops with it.
        /// </summary>
        private IEnumerable<RandomEffect> CreateRandomSet()
            => positiveEffects.ShuffleToNew().Take(difficulty.positiveEffects)
                .Concat(negativeEffects.ShuffleToNew().Take(difficulty.negativeEffects));


        private bool ShouldUseDebugEffects()
            => IsDebugMode
               && (Build.debugSeasonalEffects.Length > 0 || Build.debugConditionalSeasonalEffects.Length > 0);

        /// <summary>
        /// Only effects present in this biome's config and named in the build's debug lists are
        /// returned, simple ones before conditional ones.
        /// </summary>
        private List<SeasonalEffect> CreateDebugEffects()
        {
            var simpleEffectsSet = config.simpleEffects
                .Where(e => Build.debugSeasonalEffects.Contains(e.effect));
            var conditionalEffectsSet = config.conditionalEffects
                .Where(e => Build.debugConditionalSeasonalEffects.Contains(e));

            var effectsSet = simpleEffectsSet.Select(ToRandomEffect)
                .Concat(conditionalEffectsSet.Select(ToRandomEffect));

            return SetToEffects(effectsSet);
        }


        /// <summary>
        /// Carries the cost next to the name and type while sets are compared; SetToEffects turns
        /// each entry back into a plain SeasonalEffect without the cost.
        /// </summary>
        public class RandomEffect : SeasonalEffect
        {
            public int cost;
        }
    }
}
