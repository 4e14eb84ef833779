/*
 * Asset for one hub tier: its index, granted effect and display name, plus the population,
 * institution and decoration thresholds; each decoration requirement pairs a tier with a needed
 * amount.
 */
using Rendania.Model;

namespace Rendania.Buildings
{
    [UnityEngine.CreateAssetMenu(menuName = "Rendania/Hub Tier")]
    public class HubTier : SO
    {
        #region Public

        public int index;
        public EffectModel effect;
        public LocaText displayName;

        [UnityEngine.Header("Requirements")]
        public int minPopulation;
        public int minInstitutions;
        public DecorationRequirement[] decorations;

        #endregion
    }

    [System.Serializable]
    public class DecorationRequirement
    {
        #region Public

        public DecorationTier tier;
        public int amount;

        #endregion
    }
}
