/*
 * Exposes one device check: a bool for whether the screen counts as narrow.
 */
namespace Rendania.Services
{
    public interface IDeviceService : IService
    {
        bool IsNarrowScreen();
    }
}
