/*
 * Orders perk states by their effects' own ordering, reversed by the multiplication by -1, so
 * SortedPerks runs from highest to lowest effect.
 */
using System.Collections.Generic;
using Rendania.Model;
using Rendania.Model.State;

namespace Rendania.Services
{
  public partial class PerksService
  {
    class PerksStateComperer : IComparer<PerkState>
    {
      readonly Settings settings;

      public PerksStateComperer(Settings settings) {
        this.settings = settings;
      }

      public int Compare(PerkState state1, PerkState state2) {
        EffectModel effect1 = settings.GetEffect(state1.name);
        EffectModel effect2 = settings.GetEffect(state2.name);

        return effect1.CompareTo(effect2) * -1;
      }
    }
  }
}
