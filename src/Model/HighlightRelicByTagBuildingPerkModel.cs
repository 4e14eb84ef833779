/*
 * Building perk that asks for relics with a given tag to be highlighted. Applying it sends the
 * same request as a preview start, and removing it sends the same release as a preview end, so the
 * highlight lasts while the perk is applied. It can be bought only when RelicsService finds a
 * relic for that request.
 */
using Rendania.Buildings;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model
{
    [CreateAssetMenu(menuName = "Rendania/Buildings Perks/Highlight Relic By Tag")]
    public class HighlightRelicByTagBuildingPerkModel : BuildingPerkModel
    {
        //--- Main
        public ModelTag relicTag;
        /// <summary>
        /// Passed together with relicTag into every RelicsHighlightRequest this perk builds.
        /// </summary>
        public int distanceIndex;

        public override bool IsPositive => true;

        protected override void OnApply(Building building)
        {
            PreviewStart(building);
        }

        protected override void OnRemove(Building building)
        {
            PreviewEnd(building);
        }

        public override string GetAmountText()
        {
            return null;
        }

        public override void PreviewStart(Building building)
        {
            RelicsService.OnRelicsHighlightRequested.OnNext(new RelicsHighlightRequest(relicTag, distanceIndex));
        }

        public override void PreviewEnd(Building building)
        {
            RelicsService.OnRelicsHighlightReleased.OnNext(new RelicsHighlightRequest(relicTag, distanceIndex));
        }

        public override bool CanBeBought()
        {
            return RelicsService.FindRelicFor(new RelicsHighlightRequest(relicTag, distanceIndex)) != null;
        }
    }
}
