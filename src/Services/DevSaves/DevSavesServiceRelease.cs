/*
 * Empty implementation of IDevSavesService that adds nothing beyond Service.
 */
namespace Rendania.Services.DevSaves
{
    public class DevSavesServiceRelease : Service, IDevSavesService
    {
    }
}
