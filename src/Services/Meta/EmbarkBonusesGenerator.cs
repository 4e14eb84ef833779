/*
 * Turns the player's meta content into priced embark options. Pickable buildings, embark effect
 * rewards and embark good rewards each become an option whose cost is rolled from its cost range.
 * A CaravanGenerator then adds the caravans.
 */
using System;
using System.Linq;
using Rendania.Buildings;
using Rendania.Model.Meta;
using Rendania.Model.State;
using Rendania.WorldMap;

namespace Rendania.Services.Meta
{

    public class EmbarkBonusesGenerator : Serviceable
    {
        /// <summary>
        /// Kept so CaravanGenerator gets its own Random from the same seed, leaving caravan rolls
        /// independent of how many cost rolls are made here.
        /// </summary>
        private readonly int seed;
        private readonly Random rng;

        public MetaState State => MetaStateService.State;
        public ContentState Content => this.State.content;

        public EmbarkBonusesGenerator(int seed)
        {
            this.seed = seed;
            this.rng = new(seed);
        }

        public EmbarkBonusesState Generate(CycleEffectsState cycleEffects)
        {
            // Costs are drawn from rng in initializer order: buildings, then effects, then goods.
            // Changing that order changes the costs a seed gives.
            return new()
            {
                buildingsOptions = this.Content.buildings
                    .Select(Settings.GetBuilding)
                    .Where(b => b.canBePicked)
                    .Select(b => this.CreateBuildingPickState(b))
                    .ToList(),
                effectsOptions = this.Content.embarkEffectsMetaRewards
                    .Select(mr => Settings.GetMetaReward(mr) as EmbarkEffectMetaRewardModel)
                    .Select(this.CreatePickState)
                    .ToList(),
                goodsOptions = this.Content.embarkGoodsMetaRewards
                    .Select(mr => Settings.GetMetaReward(mr) as EmbarkGoodMetaRewardModel)
                    .Select(this.CreatePickState)
                    .ToList(),
                caravans = new CaravanGenerator(seed, MetaPerksService.GetCaravansAmount(), cycleEffects).Generate()
            };
        }

        private ConditionPickState CreateBuildingPickState(BuildingModel model)
        {
            return new()
            {
                name = model.Name,
                cost = model.costRange.Random(rng)
            };
        }

        private ConditionPickState CreatePickState(EmbarkEffectMetaRewardModel model)
        {
            return new()
            {
                name = model.effect.Name,
                cost = model.costRange.Random(rng)
            };
        }

        /// <summary>
        /// The amount is scaled by the same embark factor CaravanGenerator applies to caravan
        /// goods.
        /// </summary>
        private GoodPickState CreatePickState(EmbarkGoodMetaRewardModel model)
        {
            return new()
            {
                name = model.good.Name,
                amount = MetaPerksService.GetEmbarkGoodsAmount(model.good.amount),
                cost = model.costRange.Random(rng)
            };
        }
    }

}
