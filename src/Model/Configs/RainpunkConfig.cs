/*
 * Asset grouping a wiki topic, an extractor model, buildings to unlock and the water amount per
 * cyst, which defaults to 24.
 */
using Rendania.Buildings;
using Rendania.WorldMap;
using UnityEngine;

namespace Rendania.Model.Configs
{
    [CreateAssetMenu(menuName = "Rendania/Configs/Rainpunk Config")]
    public class RainpunkConfig : SO
    {
        public WikiTopic rainpunkWikiTopic;
        public ExtractorModel extractor;
        public BuildingModel[] buildingsToUnlock;
        public int waterPerCyst = 24;
    }
}
