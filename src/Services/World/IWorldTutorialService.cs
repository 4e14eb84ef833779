using Rendania.Model.Configs;

namespace Rendania.Services.World
{
    /// <summary>
    /// Starts a tutorial settlement from the world map.
    /// </summary>
    public interface IWorldTutorialService : IService
    {
        void StartTutorial(TutorialGameConfig gameConfig);
    }
}
