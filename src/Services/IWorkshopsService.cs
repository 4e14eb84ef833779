using Rendania.Buildings;

namespace Rendania.Services {
  /// <summary>
  /// Manages the limits for all production recipes 
  /// </summary>
  public interface IWorkshopsService : IGameService {
    /// <summary>
    /// Global production limits can be looked up by recipe or by good name and are saved with
    /// SaveLimits.
    /// </summary>
    int GetGlobalLimitFor(WorkshopRecipeModel model);
    int GetGlobalLimitFor(string goodName);
    void SetGlobalLimitFor(string goodModel, int limit);
    void SaveLimits();
    void LoadLimits();
  }
}
