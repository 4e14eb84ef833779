/*
 * Abstract base for meta rewards that carry a whole-number amount, with the icon, localized name
 * and description set on the asset. Subclasses only supply OnConsume, and the amount text is the
 * integer's plain ToString.
 */
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Meta
{
    public abstract class BaseFlatMetaReward : MetaRewardModel, IPreviewableModel
    {
        public int amount;
        public Sprite icon;
        public LocaText displayName;
        public LocaText description;

        public override string DisplayName => displayName.Text;

        public override string Description => description.Text;

        public override Sprite Icon => icon;

        public override bool IsPerk => true;

        public override string GetAmountText() => amount.ToString();
    }
}
