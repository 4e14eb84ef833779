/*
 * Simple effect tooltip that always shows its effect as unreached and inactive.
 */
namespace Rendania.View.HUD.SeasonConditions
{
    public class StaticSeasonSimpleEffectTooltip : SeasonSimpleEffectTooltip
    {
        protected override bool IsEffectActive() => false;
        protected override bool IsReached() => false;
    }
}
