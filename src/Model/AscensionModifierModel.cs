/*
 * Holds designer-set data for one ascension modifier: its effect, its short localized text, and
 * flags for display and custom mode.
 */
using Service.Debug;
using UnityEngine;

namespace Rendania.Model
{
    [CreateAssetMenu(menuName = "Rendania/Ascension Modifier")]
    public class AscensionModifierModel : SO
    {
        public bool isEarlyEffect;
        public EffectModel effect;
        public LocaText shortDesc;
        public bool isShown = true;
        public bool inCustomMode = true;
    }
}
