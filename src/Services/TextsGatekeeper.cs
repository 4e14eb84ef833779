/*
 * Static shortcuts that reach the app-wide TextsService through MainController.Instance;
 * GetTextByFlag returns the fallback-language text when useDefault is true and the current
 * language's text otherwise.
 */
using Rendania.Controller;

namespace Rendania.Services
{
    public static class TextsGatekeeper
    {
        public static string GetText(
            string key)
        {
            return MainController.Instance.AppServices.TextsService.GetLocaText(key);
        }

        public static string GetTextByFlag(
            string key,
            bool useDefault)
        {
            var textsService = MainController.Instance.AppServices.TextsService;
            return useDefault
                ? textsService.GetDefaultLocaText(key)
                : textsService.GetLocaText(key);
        }
    }
}
