/*
 * Tooltip that breaks down the preparation points for a world map field. It shows the total from
 * the meta perks service, the base amount from the embark config, the bonus from perks, and the
 * penalty of the minimum difficulty returned for the field. Show stores the field, fills the texts
 * and then animates.
 */
using TMPro;
using UnityEngine;

using Rendania.WorldMap;

namespace Rendania.View.Menu.Pick
{
    public class PreparationPointsTooltip : Tooltip, IWorldObject
    {
        [SerializeField] TMP_Text sum;
        [SerializeField] TMP_Text basePoints;
        [SerializeField] TMP_Text upgradesPonts;
        [SerializeField] TMP_Text distancePoints;
        WorldField field;

        public void Show(RectTransform target, WorldField field, TooltipSettings settings = null)
        {
            this.field = field;

            SetUpTexts();

            AnimateShow(target, settings);
        }

        void SetUpTexts()
        {
            // The total is shown as is; the base and upgrade rows get a leading plus sign.
            sum.text = MetaPerksService.GetBasePreparationPoints().ToString();
            basePoints.text = $"+{Settings.embarkConfig.preparationPoints}";
            upgradesPonts.text = $"+{MetaStateService.Perks.bonusPreparationPoints}";
            // No sign is added here, so any sign comes from the penalty value itself.
            distancePoints.text = this.GetWorldMapService().GetMinDifficultyFor(field).preparationPointsPenalty.ToString();
        }

        protected override void EditorSetUp()
        {
            base.EditorSetUp();

            this.EnsureComponent(ref sum, "Content/Sum/Value");
            this.EnsureComponent(ref basePoints, "Content/Base/Value");
            this.EnsureComponent(ref upgradesPonts, "Content/Upgrades/Value");
            this.EnsureComponent(ref distancePoints, "Content/Distance/Value");
        }
    }
}
