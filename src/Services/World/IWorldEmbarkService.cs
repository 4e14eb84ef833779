/*
 * Embark contract: the bonus preparation points available, and an embark call that takes the field
 * and the points used.
 */
using Rendania.WorldMap;

namespace Rendania.Services.World {
  public interface IWorldEmbarkService : IService {
    int GetBonusPreparationPoints();
    void OnEmbark(WorldField field, int bonusPreparationPointsUsed);
  }
}
