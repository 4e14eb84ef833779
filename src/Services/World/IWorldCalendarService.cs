/*
 * World calendar contract: the current year, years per cycle, storm and cycle-end checks, changing
 * the cycle length, and forcing the cycle to end, with a dispatchEvent flag that defaults to true.
 */
using UniRx;

namespace Rendania.Services.World {
  public interface IWorldCalendarService : IService {
    Subject<Unit> OnCycleEndForced { get; }
    int Year { get; }
    int YearsInCycle { get; }
    bool IsStormAboutToCome();
    bool CanCycleBeFinished();
    bool HasPlayedFinalGame();
    void ChangeCycleYears(int amount);
    void ForceCycleEnd(bool dispatchEvent = true);
  }
}
