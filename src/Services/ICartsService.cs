/*
 * An IGameService that spawns, registers, looks up and removes carts for production buildings,
 * using an int id and a liveness check.
 */
using Rendania.Buildings;
using Rendania.Characters.Carts;
using Rendania.Model;

namespace Rendania.Services
{
  public interface ICartsService : IGameService
  {
    Cart SpawnNewCart(CartModel model, ProductionBuilding building);
    void RemoveCartFrom(CartModel model, ProductionBuilding building);
    Cart GetCart(int id);
    void Register(Cart cart);
    void Unregister(Cart cart);
    bool IsAlive(int id);
  }
}
