/*
 * Keeps a list of cycle perk states that changes by adding or removing a cycle effect model, with
 * a subject for perk changes.
 */
using System.Collections.Generic;
using Rendania.Model.Meta;
using Rendania.WorldMap;
using UniRx;

namespace Rendania.Services.World {
  public interface ICyclePerksService : IService {
    Subject<Unit> OnPerksChanged { get; }
    List<CyclePerkState> Perks { get; }
    void Add(CycleEffectModel cycleEffct);
    void Remove(CycleEffectModel cycleEffct);
  }
}
