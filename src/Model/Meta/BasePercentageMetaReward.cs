/*
 * Abstract base for meta rewards whose float amount is shown as a percentage, with the icon and
 * localized texts set on the asset. Subclasses add the float to a perk field in OnConsume.
 */
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Meta
{
    public abstract class BasePercentageMetaReward : MetaRewardModel, IPreviewableModel
    {
        public float amount;
        public Sprite icon;
        public LocaText displayName;
        public LocaText description;
        public bool forceNoSign;

        public override string DisplayName => displayName.Text;

        public override string Description => description.Text;

        public override Sprite Icon => icon;

        public override bool IsPerk => true;

        /// <summary>
        /// Both flags passed to GetPercentage come from !forceNoSign, so ticking forceNoSign clears
        /// both of them together.
        /// </summary>
        public override string GetAmountText() => GetPercentage(amount, !forceNoSign, !forceNoSign);
    }
}
