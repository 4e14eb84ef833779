/*
 * Processor for simple seasonal effects that never removes applied stacks. Deactivation does
 * nothing, and a season change resets the stack count to zero without undoing the effects already
 * applied. Updates of hostility-stacking effects add stacks until the count exceeds the current
 * hostility.
 */
using Rendania.Model.State;

namespace Rendania.Services.SeasonsEffects
{
  public class NonPerksEffectProcessor : SimpleEffectProcessor
  {
    public override void OnDeactivation(SeasonalEffectState state)
    {
      OnDeactivation(state, GetModel(state));
    }

    public override void OnUpdate(SeasonalEffectState state)
    {
      OnUpdate(state, GetModel(state));
    }

    public override void OnSeasonChanged(SeasonalEffectState state)
    {
      state.stacks = 0;
    }

    private void OnDeactivation(SeasonalEffectState state, Model.SimpleSeasonalEffectModel model) { }

    private void OnUpdate(SeasonalEffectState state, Model.SimpleSeasonalEffectModel model)
    {
      if (model.stacksWithHostility)
        UpdateHostilityStacks(state, model);
    }

    private void UpdateHostilityStacks(SeasonalEffectState state, Model.SimpleSeasonalEffectModel model)
    {
      // Only adds stacks, never removes them. With hostility 2 and 1 stack it applies twice and
      // ends at 3.
      while (state.stacks <= Hostility)
      {
        Apply(model);
        state.stacks++;
      }
    }
  }
}
