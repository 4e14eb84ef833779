/*
 * Serializable save data for one relic: the chosen decision, effect and reward tier indices and
 * deadlines, work progress, delivered and reward goods, and the order. The gameplay constructor
 * rolls random reward names and sizes the picked-good tables once, so reloading keeps the same
 * outcomes. Newtonsoft.Json uses the private parameterless constructor to rebuild it.
 */
using Rendania.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Buildings
{
    [Serializable]
    public class RelicState : ProductionBuildingState
    {
        public bool seen;
        /// <summary>
        /// The value -1 for the decision and both tier indices means nothing is picked or reached
        /// yet.
        /// </summary>
        public int decisionIndex = -1;
        public int currentDynamicEffect = -1;
        public int currentDynamicReward = -1;
        public int continuousTicks;
        public float nextDynamicEffectChange;
        public float nextDynamicRewardChange;
        public float workProgress;
        public float bonusWorkingTimeRate;
        public bool hasGrantedRewards;
        public bool investigationStarted;
        public bool investigationFinished;
        /// <summary>
        /// One row per decision with one entry per required set, each an index into that set's
        /// goods.
        /// </summary>
        public int[][] pickedGoods;
        public int[] workers;
        public List<string>[] rewardsSets;
        public List<string>[] rewardsTiers;
        public Model.Orders.OrderState order;
        public LockedGoodsCollection rewards;

        /// <summary>
        /// The workers array gets one slot per workplace. Reward lists are rolled only for the
        /// reward kinds the model uses.
        /// </summary>
        public RelicState(RelicModel model, int id, int rotation, Good[] requiredGoods, int difficultyIndex) : base(model, id, rotation, requiredGoods)
        {
            workers = new int[model.workplaces.Length];

            if (model.decisionsRewards.Length > 0)
                CreateEffectsSets(model);

            if (model.hasDynamicRewards)
                CreateDynamicRewards(model);

            CreatePickedGoods(model.GetDifficulty(difficultyIndex));
        }

        private void CreateEffectsSets(RelicModel model)
        {
            rewardsSets = new List<string>[model.decisionsRewards.Length];

            for (int i = 0; i < model.decisionsRewards.Length; i++)
                rewardsSets[i] = model.decisionsRewards[i].GetRandomNames(RNG.SystemRNG);
        }

        private void CreateDynamicRewards(RelicModel model)
        {
            rewardsTiers = new List<string>[model.rewardsTiers.Length];
            for (int i = 0; i < model.rewardsTiers.Length; i++)
                rewardsTiers[i] = CreateRewardsTierFor(model.rewardsTiers[i]);
        }

        /// <summary>
        /// A tier's fixed rewards come first, followed by names drawn at random from its table if
        /// it has one.
        /// </summary>
        private List<string> CreateRewardsTierFor(RewardStep tier)
        {
            IEnumerable<string> repeating = tier.rewards.Select(r => r.Name);

            if (tier.rewardsTable != null)
                repeating = repeating.Concat(tier.rewardsTable.GetRandomNames(RNG.SystemRNG));

            return repeating.ToList();
        }

        /// <summary>
        /// Rows are zero-filled, so each set starts with its first good picked.
        /// </summary>
        private void CreatePickedGoods(RelicDifficulty diff)
        {
            pickedGoods = new int[diff.decisions.Length][];

            for (int i = 0; i < diff.decisions.Length; i++)
                pickedGoods[i] = new int[diff.decisions[i].RequriedGoods.Length];
        }

        [JsonConstructor]
        private RelicState() { }
    }
}
