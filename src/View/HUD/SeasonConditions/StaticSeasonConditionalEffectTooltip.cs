/*
 * Conditional effect tooltip that uses only model data: the frame colour comes from isPositive,
 * the hostility from the model's own field, and the perk slot is set up with zeros and true.
 */
using Rendania.Model;
using UnityEngine;

namespace Rendania.View.HUD.SeasonConditions
{
    public class StaticSeasonConditionalEffectTooltip : BaseSeasonConditionalEffectTooltip
    {
        protected override void OnSetUp()    {   }

        protected override void SetUpPerkSlot()
        {
            perkSlot.SetUp(model, 0, 0, true);
        }

        protected override Color GetFrameColor()
        {
            return !model.isPositive ? Colors.LightRed : Colors.LightGreen;
        }

        protected override int GetMinHostility()
        {
            return model.hostilityLevel;
        }
    }
}
