/*
 * Asset with a single news switch that is on by default.
 */
using UnityEngine;

namespace Rendania.Model.Configs
{
    [CreateAssetMenu(menuName = "Rendania/Configs/News")]
    public class NewsConfig : SO
    {
        public bool enabled = true;
    }
}
