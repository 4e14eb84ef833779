/*
 * Holds the scroll sensitivity ratios for mouse input and for gamepad input.
 */
using UnityEngine;

namespace Rendania.Model.Configs
{
    [CreateAssetMenu(menuName = "Rendania/Configs/UI")]
    public class UIConfig : SO
    {
        public float mouseScrollSensitivityRatio = .35f;
        public float gamepadScrollSensitivityRatio = 80;
    }
}
