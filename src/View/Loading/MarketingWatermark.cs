/*
 * Shows this object only if ironmanConfig.isPreviewBuild is set, checked once at Start.
 */
namespace Rendania.View.Loading
{
    public class MarketingWatermark : MB
    {
        void Start()
        {
            SetActive(Settings.ironmanConfig.isPreviewBuild);
        }
    }
}
