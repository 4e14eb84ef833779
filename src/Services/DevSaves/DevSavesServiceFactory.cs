/*
 * Returns the full dev save service in debug mode and an empty implementation otherwise.
 */
namespace Rendania.Services.DevSaves
{
    public class DevSavesServiceFactory : Serviceable
    {
        public IDevSavesService Create() =>
            IsDebugMode
                ? new DevSavesService()
                : new DevSavesServiceRelease();
    }
}
