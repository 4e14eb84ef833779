namespace Rendania.Services.World
{
    /// <summary>
    /// Time spent on the world map.
    /// </summary>
    public interface IWorldTimeService : IService
    {
    }
}
