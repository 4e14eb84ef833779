namespace Rendania.Services.DevSaves
{
    /// <summary>
    /// Developer saves; release builds get an implementation that does nothing.
    /// </summary>
    public interface IDevSavesService : IService
    {
    }
}
