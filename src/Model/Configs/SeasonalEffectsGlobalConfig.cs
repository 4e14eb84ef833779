/*
 * Asset holding one shared chargingTime value for seasonal effects, defaulting to 5.
 */
using UnityEngine;

namespace Rendania.Model.Configs
{
    [CreateAssetMenu(menuName = "Rendania/Configs/Seasonal Effects Global Config")]
    public class SeasonalEffectsGlobalConfig : SO
    {
        public float chargingTime = 5f;
    }
}
