/*
 * Single-flag asset holding whether corsairActive is enabled, set in the inspector.
 */
using UnityEngine;

namespace Rendania.Model.Configs
{
    [CreateAssetMenu(menuName = "Rendania/Configs/Plugins")]
    public class PluginsConfig : SO
    {
        public bool corsairActive;
    }
}
