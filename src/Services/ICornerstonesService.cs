/*
 * An IGameService for reward picks: picking, extra picks granted by year, limited rerolls and
 * option checks. Subjects report picks, picked rewards and rerolls.
 */
using Rendania.Model;
using UniRx;

namespace Rendania.Services
{
  public interface ICornerstonesService : IGameService
  {
    Subject<Unit> OnPicksChanged { get; }
    Subject<EffectModel> OnRewardsPicked { get; }
    Subject<Unit> OnReroll { get; }

    void Pick(EffectModel reward);
    void GrantExtraPick(int year, string viewConfiguration);
    int GetRerollsLeft();
    void Reroll();
    void RemoveEtherealOptions();
    RewardPickState GetCurrentPick();
    bool CanPickOption(int index);
  }
}
