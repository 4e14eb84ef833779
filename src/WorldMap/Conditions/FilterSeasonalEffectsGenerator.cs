/*
 * Builds the starting list of seasonal effects for one biome. CreateInitialEffects first copies
 * the biome's seasons config into a field. It then keeps only effects that are conditional or
 * whose simple effect reports it can be drawn. Finally it appends one random static perk from that
 * config, when the config has any.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Model;

namespace Rendania.WorldMap.Conditions
{
    public class FilterSeasonalEffectsGenerator : Rendania.Services.Serviceable
    {
        private readonly BiomeModel biome;

        private Rendania.Model.Configs.SeasonsConfig config;

        public FilterSeasonalEffectsGenerator(BiomeModel biome)
        {
            this.biome = biome;
        }

        /// <summary>
        /// Returns a new list, so the caller's list is left unchanged: FilterSet copies before
        /// AddStaticEffects appends to the copy.
        /// </summary>
        public List<SeasonalEffect> CreateInitialEffects(List<SeasonalEffect> effects)
        {
            PrepareConfigs();

            return AddStaticEffects(FilterSet(effects));
        }

        private List<SeasonalEffect> FilterSet(List<SeasonalEffect> effects)
        {
            return effects
                .Where(CanBeDrawn)
                .ToList();
        }

        private bool CanBeDrawn(SeasonalEffect se)
        {
            // Conditional effects pass without a lookup, because of the short-circuit; only other
            // types are resolved through Settings by name.
            return se.type == SeasonEffectType.Conditional
                || Settings.GetSimpleSeasonalEffect(se.name).effect.CanBeDrawn();
        }

        private void PrepareConfigs()
        {
            config = biome.seasons;
        }

        /// <summary>
        /// Appends to and returns the same list it receives. It relies on config, which only
        /// PrepareConfigs assigns, so it must run after CreateInitialEffects or PrepareConfigs.
        /// </summary>
        public List<SeasonalEffect> AddStaticEffects(List<SeasonalEffect> effects)
        {
            if (config.simpleStaticEffects.Length > 0)
            {
                effects.Add(
                    new SeasonalEffect(
                        config.simpleStaticEffects.RandomElement().Name,
                        SeasonEffectType.SimplePerk));
            }

            return effects;
        }
    }
}
