/*
 * Shows this object only when Build.isExperimental is set, checked once at Start.
 */
namespace Rendania.View.Loading
{
    public class ExperimentalWatermark : MB
    {
        void Start()
        {
            SetActive(Build.isExperimental);
        }
    }
}
