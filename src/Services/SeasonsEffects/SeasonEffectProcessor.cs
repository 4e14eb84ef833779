/*
 * Base for seasonal effect processors: declares the four lifecycle hooks that receive an effect's
 * state, and exposes shared reads of the hostility level, the per-season removal lists and the
 * biome's season config.
 */
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Model.State;
using System.Collections.Generic;

namespace Rendania.Services.SeasonsEffects
{
  public abstract class SeasonEffectProcessor : Serviceable
  {
    protected int Hostility => StateService.Hostility.level;

    /// <summary>
    /// One list per season, indexed by the season cast to int, holding effect names to remove
    /// later.
    /// </summary>
    protected List<string>[] ScheduledToRemove => StateService.SeasonalEffects.scheduledToRemove;

    protected SeasonsConfig Config => Biome.seasons;


    public abstract void OnActivation(SeasonalEffectState state);

    public abstract void OnDeactivation(SeasonalEffectState state);

    public abstract void OnUpdate(SeasonalEffectState state);

    public abstract void OnSeasonChanged(SeasonalEffectState state);
  }
}
