/*
 * Draws random sets of effects from a table of weighted entries plus an optional list of
 * guaranteed effects. GetRawRandom rolls each entry against its chance, shuffles the hits and puts
 * the guaranteed effects in front. ClampAmount then trims the list to at most amounts.y, which
 * keeps the guaranteed effects, or tops it up by weighted draws toward amounts.x. Drawability of
 * each effect comes from EffectModel.CanBeDrawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendania.Buildings;
using Rendania.Characters;
using UnityEngine;

namespace Rendania.Model
{
    [CreateAssetMenu (menuName = "Rendania/Tables/Effects")]
    public class EffectsTable : SO
    {
        public Vector2Int amounts = new Vector2Int (2, 4);
        [AllowedNull][SerializeField] EffectModel[] guaranteedEffects;
        [SerializeField] EffectsTableEntity[] effects;
        
        public IEnumerable<EffectModel> GetAllEffects() {
            // Without guaranteed effects this returns the lazy projection; otherwise the result is
            // a materialized array with the guaranteed effects last.
            if (CountGuaranteedEffects() == 0)
                return effects.Select(e => e.effect);
            return effects
                .Select(e => e.effect)
                .Concat(guaranteedEffects)
                .ToArray();
        }

        public List<EffectModel> GetRandom (System.Random rng)
        {
            return ClampAmount(GetRawRandom(rng), amounts, rng);
        }

        public List<string> GetRandomNames(System.Random rng)
        {
            return ClampAmount(GetRawRandom(rng), amounts, rng).Select(e => e.Name).ToList();
        }

        List<EffectModel> ClampAmount (List<EffectModel> rawList, Vector2Int amounts, System.Random rng)
        {
            // With amounts (2, 4), five raw effects become the first four and one raw effect is
            // topped up toward two; counts in range pass through unchanged.
            if (rawList.Count > amounts.y)
                return rawList.Take (amounts.y).ToList ();

            if (rawList.Count < amounts.x)
                return FillRawList (rawList, amounts, rng);

            return rawList;
        }

        List<EffectModel> FillRawList (List<EffectModel> rawList, Vector2Int amounts, System.Random rng)
        {
            // Slots are limited by how many table entries could still be added. With amounts.x 3,
            // one raw effect and two entries: min(2, 1) = 1 draw.
            var emptySlots = Mathf.Min (amounts.x - rawList.Count, effects.Length - rawList.Count);
            for (var i = 0; i < emptySlots; i++)
            {
                // A draw that finds no drawable effect not already in the list yields null and
                // leaves the slot empty, so the result can stay below amounts.x.
                var effect = effects.GetWeightedRandomOrDefault (e => CanBeFilled (rawList, e), rng);
                if (effect != null)
                    rawList.Add (effect);
            }

            return rawList;
        }

        /// <summary>
        /// Excludes effects already chosen, so fill draws never duplicate an effect.
        /// </summary>
        bool CanBeFilled (List<EffectModel> rawList, EffectModel effect) => IsUnlocked (effect) && !rawList.Contains (effect);

        bool IsUnlocked (EffectModel effect) => effect.CanBeDrawn ();

        List<EffectModel> GetRawRandom (System.Random rng)
        {
            var drop = new List<EffectModel> ();
            foreach (var drawable in effects)
                CheckForDrop (drawable, drop, rng);

            // Shuffling happens before the guaranteed effects are inserted, so only rolled effects
            // are reordered and the guaranteed ones stay at the front.
            var shuffleList = ListShuffler.Shuffle (drop, rng).ToList ();

            if (guaranteedEffects != null)
                shuffleList.InsertRange (0, guaranteedEffects);

            return shuffleList;
        }

        void CheckForDrop (EffectsTableEntity entity, List<EffectModel> drop, System.Random rng)
        {
            // rng.Next(1, 101) yields 1–100 inclusive, so chance works as a percentage: 50 passes
            // on rolls 1–50, and 100 always passes.
            if (entity.Value.CanBeDrawn () && rng.Next (EffectsTableEntity.MinChance, EffectsTableEntity.MaxChance + 1) <=
                entity.chance)
                drop.Add (entity.effect);
        }

        /// <summary>
        /// Each pick is added to toExclude as well, so the caller's list grows and the same effect
        /// is never picked twice. Failed draws are skipped, so fewer than amount effects can be
        /// returned.
        /// </summary>
        public List<EffectModel> GetWeightedRandom(int amount, System.Random rng, List<EffectModel> toExclude)
        {
            var list = new List<EffectModel>(amount);
            for (int i = 0; i < amount; i++)
            {
                var effect = effects.GetWeightedRandomOrDefault(e => CanBeFilled(toExclude, e), rng);
                if (effect != null)
                {
                    list.Add(effect);
                    toExclude.Add(effect);
                }
            }

            return list;
        }

        /// <summary>
        /// True when the table plus the guaranteed effects can't reach the minimum count.
        /// </summary>
        bool NotEnoughEffects() => CountAllEffects() < amounts.x;

        /// <summary>
        /// True when the guaranteed effects alone exceed the minimum count.
        /// </summary>
        bool TooManyGuaranteed() => CountGuaranteedEffects() > amounts.x;

        public int CountAllEffects() => effects.Length + CountGuaranteedEffects();

        int CountGuaranteedEffects() => guaranteedEffects != null ? guaranteedEffects.Length : 0;

        public EffectsTableEntity[] GetTableElements () => effects;
    }
}
