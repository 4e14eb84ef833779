/*
 * An IService through which IBackable handlers are registered and unregistered.
 */
namespace Rendania.Services
{
  public interface IBackableService : IService
  {
    void Register(IBackable backable);
    void Unregister(IBackable backable);
  }
}
