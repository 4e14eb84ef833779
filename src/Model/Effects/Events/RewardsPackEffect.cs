/*
 * Grants a randomly assembled pack of goods and effects. OnApply builds a RewardsPack through
 * GetRewards, which draws weighted goods and effects and resolves the popup texts. Grant then
 * stores the goods in the main storage and applies every effect with the same context the pack
 * received. Finally it publishes the pack on the blackboard. Guaranteed effects are always
 * included when they pass CanBeDrawn, and they count against the drawn total.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects.Events
{
    [CreateAssetMenu(menuName = "Rendania/Effects/Rewards Pack")]
    public class RewardsPackEffectModel : EffectModel
    {
        /// <summary>
        /// Guaranteed effects; entries that fail CanBeDrawn are dropped, not replaced by drawn
        /// ones.
        /// </summary>
        [SerializeField] private EffectModel[] guaranteedEffects = new EffectModel[0];
        public EffectDrop[] effects = new EffectDrop[0];
        public GoodRefWeight[] goods = new GoodRefWeight[0];
        
        [Space(20f)]
        public Vector2Int effectsAmount;

        [Space(20f)]
        public Vector2Int goodsAmount;

        [Header("Popup Customization")]
        [SerializeField] private LocaText popupHeader;
        [SerializeField] private LocaText popupDesc;
        [SerializeField] private LocaText popupRewardsHeader;

        public override bool IsPerk => false;
        public override bool IsPositive => true;

        protected override void OnApply(EffectContextType contextType, int contextId) =>
            Grant(GetRewards(), contextType, contextId);

        private void Grant(RewardsPack pack, EffectContextType contextType, int contextId)
        {
            SO.StorageService.Main.Store(pack.goods);
            foreach (var effect in pack.effects)
            {
                effect.Apply(contextType, contextId);
            }

            // Published after the goods are stored and the effects applied, so listeners see a
            // pack that has already been granted.
            SO.GameBlackboardService.OnRewardsPackGranted.OnNext(pack);
        }

        private RewardsPack GetRewards()
        {
            return new RewardsPack
            {
                goods = GetGoods(),
                effects = GetEffects(),
                popupHeader = popupHeader.Text,
                popupDesc = popupDesc.Text,
                popupRewardsHeader = popupRewardsHeader.Text
            };
        }

        private List<Good> GetGoods()
        {
            // When no goods are configured, this returns an empty list instead of making a
            // weighted draw.
            if (goods == null || goods.Length == 0)
            {
                return new();
            }

            return goods.GetWeightedList(goodsAmount.Random(), IsUnlocked);
        }

        private List<EffectModel> GetEffects()
        {
            var guaranteedList = guaranteedEffects.Where(IsUnlocked);
            // Guaranteed effects take slots from the rolled total. If the roll gives 3 and 1
            // guaranteed effect is unlocked, 2 more are drawn by weight. The Where is lazy, so
            // CanBeDrawn runs both for Count and for Concat.
            var drawnList = effects.GetWeightedList(effectsAmount.Random() - guaranteedList.Count(), IsUnlocked);
            return guaranteedList.Concat(drawnList).ToList();
        }

        private bool IsUnlocked(EffectModel effect) => effect.CanBeDrawn();

        private bool IsUnlocked(Good good) => true;

        public override string GetAmountText() => null;

        protected override Sprite GetDefaultIcon() => overrideIcon;
        protected override Color GetTypeColor() => SO.Settings.RewardColorRawGood;
        public override bool HasImpactOn(BuildingModel building) => false;
        private bool TooManyGuaranteed() => CountGuaranteedEffects() > effectsAmount.x;

        public int CountAllEffects()
        {
            // Counts configured entries, not unlocked ones, so the result can exceed what a single
            // pack grants.
            return effects.Length + CountGuaranteedEffects();
        }

        private int CountGuaranteedEffects()
        {
            if (guaranteedEffects != null)
            {
                return guaranteedEffects.Length;
            }

            return 0;
        }

        private void SetFromTable(EffectsTable table)
        {
            effects = table.GetTableElements()
                .Select((te) => new EffectDrop(te.effect, te.chance))
                .ToArray();
            SO.RegisterForUndo(this, "Settings elements from drop table");
        }
    }

    public class RewardsPack
    {
        public List<Good> goods;
        public List<EffectModel> effects;
        public string popupHeader;
        public string popupDesc;
        public string popupRewardsHeader;
    }
}
