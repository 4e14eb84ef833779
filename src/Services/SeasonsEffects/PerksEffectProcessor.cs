/*
 * Processor that keeps a hostility-stacking effect's applied stacks equal to hostility plus one.
 * Updates add missing stacks and remove extra ones. Deactivation undoes every applied stack and
 * zeroes the count. A season change leaves stacks as they are.
 */
using Rendania.Model.State;

namespace Rendania.Services.SeasonsEffects
{
  public class PerksEffectProcessor : SimpleEffectProcessor
  {
    public override void OnDeactivation(SeasonalEffectState state)
    {
      OnDeactivation(state, GetModel(state));
    }

    public override void OnUpdate(SeasonalEffectState state)
    {
      OnUpdate(state, GetModel(state));
    }

    public override void OnSeasonChanged(SeasonalEffectState state) { }

    private void OnDeactivation(SeasonalEffectState state, Model.SimpleSeasonalEffectModel model)
    {
      for (int i = 0; i < state.stacks; i++)
        Remove(model);

      state.stacks = 0;
    }

    private void OnUpdate(SeasonalEffectState state, Model.SimpleSeasonalEffectModel model)
    {
      if (model.stacksWithHostility)
        UpdateHostilityStacks(state, model);
    }

    private void UpdateHostilityStacks(SeasonalEffectState state, Model.SimpleSeasonalEffectModel model)
    {
      while (state.stacks <= Hostility)
      {
        Apply(model);
        state.stacks++;
      }

      // Handles falling hostility. Going from 3 to 1 with 4 stacks removes two stacks and ends at
      // 2.
      while (state.stacks > Hostility + 1)
      {
        Remove(model);
        state.stacks--;
      }
    }
  }
}
