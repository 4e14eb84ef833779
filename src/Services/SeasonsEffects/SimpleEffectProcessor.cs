/*
 * Shared activation for simple seasonal effects, whose model is looked up in settings by the
 * state's model name. Activation picks one mode: hostility stacking fills stacks up to hostility
 * plus one, year stacking fills them up to the current year, and any other effect gets a single
 * stack. Each application may also queue the effect's name under its season for removal.
 * Subclasses reuse Apply, Remove and GetModel for their own deactivation and update rules.
 */
using Rendania.Model;
using Rendania.Model.State;

namespace Rendania.Services.SeasonsEffects
{
  public abstract class SimpleEffectProcessor : SeasonEffectProcessor
  {
    public override void OnActivation(SeasonalEffectState state)
    {
      OnActivation(state, GetModel(state));
    }

    private void OnActivation(SeasonalEffectState state, SimpleSeasonalEffectModel model)
    {
      if (model.stacksWithHostility)
      {
        ApplyByHostility(state, model);
        return;
      }

      if (model.stacksWithYear)
      {
        ApplyByYear(state, model);
        return;
      }

      // Keeps a plain effect from being applied a second time when it is activated again while it
      // still holds a stack.
      if (state.stacks > 0)
        return;

      Apply(model);
      state.stacks++;
    }

    private void ApplyByHostility(SeasonalEffectState state, SimpleSeasonalEffectModel model)
    {
      // Starts from the existing stacks, so reactivation only adds the missing ones. At hostility
      // 2 with no stacks, it applies three times.
      for (int i = state.stacks; i <= Hostility; i++)
      {
        Apply(model);
        state.stacks++;
      }
    }

    private void ApplyByYear(SeasonalEffectState state, SimpleSeasonalEffectModel model)
    {
      // In year 3 with 1 stack it applies twice, ending at 3 stacks. In year 1 or earlier it
      // applies nothing.
      for (int i = state.stacks; i < CalendarService.Year; i++)
      {
        Apply(model);
        state.stacks++;
      }
    }

    protected void Apply(SimpleSeasonalEffectModel model)
    {
      model.effect.Apply(Model.Effects.EffectContextType.None);

      if (model.removeAfterYear)
        ScheduleToRemove(model);
    }

    protected void Remove(SimpleSeasonalEffectModel model)
    {
      model.effect.Remove(Model.Effects.EffectContextType.None);
    }

    private void ScheduleToRemove(SimpleSeasonalEffectModel model)
    {
      ScheduledToRemove[(int)model.season].Add(model.effect.Name);
    }

    protected SimpleSeasonalEffectModel GetModel(SeasonalEffectState state)
    {
      return Settings.GetSimpleSeasonalEffect(state.model);
    }
  }
}
