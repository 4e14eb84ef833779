/*
 * An IGameService for blight. Cysts are added to or transferred from buildings, and corruption
 * rates are reported per second and per minute, globally or for a cyst count or a BuildingBlight.
 * Activation is controlled through owner-keyed activators and comes with a transition whose
 * remaining time can be read.
 */
using Rendania.Buildings;
using UniRx;

namespace Rendania.Services
{
  public interface IBlightService : IGameService
  {
    Subject<Unit> OnCystsActivation { get; }
    Subject<Unit> OnCystsDeactivation { get; }

    void SetBlightPostLimit(int amount);
    int GetBlightPostLimit();

    int GetGlobalActiveCysts();
    int CountGlobalFreeCysts();
    float GetGlobalCorruptionPerSec();
    float GetGlobalCorruptionPerMin();

    /// <summary>
    /// Overloads take either a raw cyst count or a BuildingBlight.
    /// </summary>
    float GetCorruptionPerSec(int cysts);
    float GetCorruptionPerMin(int cysts);

    float GetCorruptionPerSec(BuildingBlight blight);
    float GetCorruptionPerMin(BuildingBlight blight);

    bool IsCorruptionPredicted();
    float GetPredictedPercentageCorruption();
    float CalculateFrameCorruption();

    void AddCysts(Building source, int cysts);
    void TransferCysts(Building source, int cysts);
    void AddCystsActivator(string owner);
    void RemoveCystsActivator(string owner, bool deactivate);
    bool AreCystsActive();
    float GetLastActivationTime();
    bool IsActivationTransition();
    float GetTransitionTimeLeft();
  }
}
