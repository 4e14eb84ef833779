namespace Rendania.Services
{
    /// <summary>
    /// Keeps the main hearth's fire effects in step with its state.
    /// </summary>
    public interface IFireService : IGameService
    {
    }
}
