namespace Rendania.Services
{
    /// <summary>
    /// A service created and loaded by MetaServices.
    /// </summary>
    public interface IMetaService : IService
    {
    }
}
