/*
 * An IGameService with queries on the game's mode and its blight rates.
 */
namespace Rendania.Services
{
  public interface IConditionsService : IGameService
  {
    bool IsChallange();
    bool IsCustomGame();
    bool IsBlightActive();
    float GetBlightFootprintRate();
    float GetBlightCoruptionRate();
    bool IsNotRegularGame();
  }
}
