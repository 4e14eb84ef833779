using UnityEngine;

namespace Rendania.Model.Configs
{
    [CreateAssetMenu(menuName = "Rendania/Configs/Resolve")]
    public class ResolveConfig : SO
    {
        [Header("Leaving")]
        public float minResolveToLeave;
        public float minResolveForWarningColor = 0.2f;
        public float leavingProgressCooldown = 60f;
        public float baseLeavingTime = 60f;
        /// <summary>
        /// Tiers must be sorted by ascending resolve and hold at least one entry, because
        /// GetLeavingRatio reads index 0 unconditionally.
        /// </summary>
        [SerializeField] private LeavingTier[] leavingTiers;

        [Header("Effects")]
        public ResolveEffectModel favoringPenalty;

        public ResolveEffectModel noFirePenalty;

        [Header("Favoring")]
        public float favoringCooldown;

        public ResolveEffectModel favoringEffect;

        [Header("Categories")]
        public NeedCategoryModel foodCategory;

        /// <summary>
        /// May be left empty; callers have to handle a null effect.
        /// </summary>
        [AllowedNull]
        public ResolveEffectModel burningFireEffect;

        /// <summary>
        /// Scans tiers from highest to lowest and returns the first tier whose threshold resolve
        /// reaches. With tiers at 0, 5 and 10 and resolve 7, the 5 tier's ratio is returned.
        /// Resolve below every threshold falls back to the first tier.
        /// </summary>
        public float GetLeavingRatio(float resolve)
        {
            for (int i = leavingTiers.Length - 1; i >= 0; i--)
            {
                if (resolve >= leavingTiers[i].resolve)
                    return leavingTiers[i].leavingTimeRatio;
            }

            return leavingTiers[0].leavingTimeRatio;
        }

        [Header("Debug")]
        public bool debugResolveValues;

        [System.Serializable]
        private class LeavingTier
        {
            public float resolve;
            public float leavingTimeRatio;
        }
    }
}
