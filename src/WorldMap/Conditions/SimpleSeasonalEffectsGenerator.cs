/*
 * Picks a biome's starting seasonal effects as fixed counts of positive and negative effects, with
 * no cost balancing. All draws come from one Random seeded in the constructor, so the same seed
 * and config give the same picks. CreateInitialEffects loads the config, fills both pools,
 * shuffles each pool and takes from it, then appends one static perk when the config has any.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Services;

namespace Rendania.WorldMap.Conditions
{
    public class SimpleSeasonalEffectsGenerator : Serviceable
    {
        private readonly BiomeModel biome;
        /// <summary>
        /// Shared by both shuffles and the static pick; the order positive, negative, static
        /// decides which values each step consumes, so reordering changes the results for a given
        /// seed.
        /// </summary>
        private readonly Random rng;
        private readonly int positive;
        private readonly int negative;

        private SeasonsConfig config;
        private List<SeasonalEffect> positiveEffects;
        private List<SeasonalEffect> negativeEffects;


        public SimpleSeasonalEffectsGenerator(BiomeModel biome, int seed, int positive, int negative)
        {
            this.biome = biome;
            this.positive = positive;
            this.negative = negative;
            this.rng = new Random(seed);
        }


        public List<SeasonalEffect> CreateInitialEffects()
        {
            PrepareConfigs();
            CacheFields();
            return AddStaticEffects(GetRandomSet());
        }

        /// <summary>
        /// Same pools as the cost-balanced generator but with no cost range: simple effects must
        /// still pass CanBeDrawn, and conditional ones need only the sign.
        /// </summary>
        private void CacheFields()
        {
            positiveEffects = config.simpleEffects
                .Where(s => s.effect.IsPositive && s.effect.CanBeDrawn())
                .Select(ToSeasonalEffect)
                .Concat(
                    config.conditionalEffects
                        .Where(s => s.isPositive)
                        .Select(ToSeasonalEffect)
                )
                .ToList();

            negativeEffects = config.simpleEffects
                .Where(s => !s.effect.IsPositive && s.effect.CanBeDrawn())
                .Select(ToSeasonalEffect)
                .Concat(
                    config.conditionalEffects
                        .Where(s => !s.isPositive)
                        .Select(ToSeasonalEffect)
                )
                .ToList();
        }

        /// <summary>
        /// If a pool holds fewer effects than requested, Take returns all of them; for example,
        /// asking for 2 positives from a pool of 1 gives 1.
        /// </summary>
        private List<SeasonalEffect> GetRandomSet()
        {
            return positiveEffects.ShuffleToNew(rng).Take(positive)
                .Concat(negativeEffects.ShuffleToNew(rng).Take(negative))
                .ToList();
        }

        private void PrepareConfigs()
        {
            config = biome.seasons;
        }

        public List<SeasonalEffect> AddStaticEffects(List<SeasonalEffect> effects)
        {
            if (config.simpleStaticEffects.Length > 0)
                effects.Add(
                    new SeasonalEffect(
                        config.simpleStaticEffects.RandomElement(rng).Name,
                        SeasonEffectType.SimplePerk
                    )
                );
            return effects;
        }

        private SeasonalEffect ToSeasonalEffect(SimpleSeasonalEffectModel effect)
            => new(
                effect.Name,
                SeasonEffectType.SimplePerk
            );

        private SeasonalEffect ToSeasonalEffect(ConditionalSeasonalEffectModel effect)
            => new(
                effect.Name,
                SeasonEffectType.Conditional
            );
    }
}
