/*
 * An IGameService that registers and unregisters decorations.
 */
using Rendania.Buildings;

namespace Rendania.Services
{
  public interface IDecorationsService : IGameService
  {
    void Register(Decoration decoration);
    void Unregister(Decoration decoration);
  }
}
