/*
 * Asset holding a list of localized tips and an interval value, defaulting to 5.
 */
using UnityEngine;

namespace Rendania.Model.Configs
{
    [CreateAssetMenu(menuName = "Rendania/Configs/Tips")]
    public class TipsConfig : SO
    {
        public LocaText[] tips;
        public float interval = 5f;
    }
}
