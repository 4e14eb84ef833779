/*
 * An IService that sets and clears string-keyed states, one at a time or in batches, and sends
 * keyed events.
 */
namespace Rendania.Services
{
  public interface ICorsairService : IService
  {
    void SetState(string key);
    void SetState(string[] keys);
    void SetEvent(string key);
    void ClearState(string key);
    void ClearState(string[] key);
  }
}
