/*
 * Active hooked-effect states, with queues of new states and of (model name, context id) pairs to
 * remove.
 */
using System.Collections.Generic;

namespace Rendania.Model.Effects {
  public class GameHookedEffectsState {
    public List<HookedEffectState> activeEffects = new();
    public List<HookedEffectState> toAdd = new();
    public List<KeyValuePair<string, int>> toRemove = new();
  }
}
