/*
 * Pairs an effect with a drop chance so it can serve as a drop and as a weighted entry. The same
 * chance is exposed both as a float and as a truncated integer weight.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace Rendania.Model
{
    [System.Serializable]
    public class EffectDrop : IDrop<EffectModel>, IWeightable<EffectModel>
    {
        protected const string InspectorHorizontalGroup = "Horiozntal";

        [Space] public EffectModel reward;
        /// <summary>
        /// Chance is limited to 0–100 in the inspector.
        /// </summary>
        [Range (0, 100)] [SerializeField] float chance = 50;

        public float Chance => chance;

        /// <summary>
        /// The cast truncates: a chance of 49.9 gives a weight of 49.
        /// </summary>
        public int Weight => (int)chance;

        public EffectModel Value => reward;

        /// <summary>
        /// Falls back to EffectRarity.None when no reward is set.
        /// </summary>
        EffectRarity Rarity => reward != null ? reward.rarity : EffectRarity.None;

        public EffectDrop ()
        {
        }

        public EffectDrop (EffectModel reward, float chance)
        {
            this.reward = reward;
            this.chance = chance;
        }
    }
}
