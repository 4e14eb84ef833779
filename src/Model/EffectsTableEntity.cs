/*
 * A weighted table entry: an effect with a 1–100 chance that doubles as its draw weight.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace Rendania.Model
{
    [System.Serializable]
    public class EffectsTableEntity : IWeightable<EffectModel>
    {
        public const int MinChance = 1;
        public const int MaxChance = 100;

        public EffectModel effect;
        /// <summary>
        /// EffectsTable rolls 1–100 against this value, so it reads as a percentage.
        /// </summary>
        [Range(MinChance, MaxChance)] public int chance = 50;

        public int Weight => chance;

        public EffectModel Value => effect;

        /// <summary>
        /// Falls back to EffectRarity.None when no effect is set.
        /// </summary>
        EffectRarity Rarity => effect != null ? effect.rarity : EffectRarity.None;
    }
}
