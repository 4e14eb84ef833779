/*
 * Requests an analytics flush on Start, deferred until the meta controller is ready.
 */
namespace Rendania.Services
{
    public class AnalyticsFlusher : MB
    {
        private void Start()
        {
            CallWhenMetaControllerReady(AnalyticsService.ForceFlush);
        }
    }
}
