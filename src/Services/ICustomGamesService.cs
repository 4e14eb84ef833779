/*
 * An IMetaService that exposes custom games state and saves a layout.
 */
using Rendania.Model;
using Rendania.Model.State.CustomGames;

namespace Rendania.Services
{
  public interface ICustomGamesService : IMetaService
  {
    CustomGamesState State { get; }

    void SaveLayout(CustomGameLayout layout);
  }
}
