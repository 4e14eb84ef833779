/*
 * Seasonal effect processor whose activation, deactivation, season change and update hooks all do
 * nothing, so effects routed here change no state.
 */
using Rendania.Model.State;

namespace Rendania.Services.SeasonsEffects
{
  public class ConditionalEffectProcessor : SeasonEffectProcessor
  {
    public override void OnActivation(SeasonalEffectState state) { }
    public override void OnDeactivation(SeasonalEffectState state) { }
    public override void OnSeasonChanged(SeasonalEffectState state) { }
    public override void OnUpdate(SeasonalEffectState state) { }
  }
}
