/*
 * Edits embark settings: effects added or removed by name, embark goods, and the villager amount.
 */
using Rendania.Model;
using Rendania.Model.Meta;

namespace Rendania.Services.World {
  public interface ICycleEffectsService : IService {
    void AddEmbarkEffect(string effect);
    void RemoveEmbarkEffect(string effect);
    void ChangeEmbarkGoods(Good good);
    void ChangeEmbarkVillagers(int amount);
  }
}
