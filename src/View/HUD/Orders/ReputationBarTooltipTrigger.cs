/*
 * Shows a simple tooltip while the pointer is over the reputation or penalty bar, with the current
 * value rounded to two places in the header and a rate multiplied by 60 in the description. The
 * positive flag selects which value and which rate are read. Nothing is shown or hidden if the
 * tooltip service returns no tooltip.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rendania.View.HUD.Orders
{
    public class ReputationBarTooltipTrigger : GameMB, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private RectTransform tooltipAnchor;
        [SerializeField] private TooltipSettingsOverride tooltipSettings;
        [SerializeField] private bool positive;
        [LocalizationString]
        [SerializeField] private string headerText;
        [LocalizationString]
        [SerializeField] private string contentText;

        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData) =>
            GetTooltip()?.Show(tooltipAnchor, GetHeader(), GetDesc(), tooltipSettings.settings);

        string GetHeader() =>
            GetText(headerText, positive ? ReputationService.Reputation.Value.RoundTo(2) : ReputationService.ReputationPenalty.Value.RoundTo(2));

        string GetDesc()
        {
            // After the game ends the rate is replaced by a not-available text.
            if (ReputationService.IsGameFinished()) return GetText(Texts.NA);

            var value = (positive
                    ? ResolveService.GetDisplayableReputationChange()
                    : ReputationService.GetReputationPenaltyPerSec())
                * 60;
            return GetText(contentText, value.ToString("0.00"));
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData) => GetTooltip()?.Hide();

        SimpleTooltip GetTooltip() => MB.TooltipsService.Get<SimpleTooltip>();

        void EditorSetUp()
        {
            this.EnsureComponent(tooltipSettings, out tooltipSettings);
            this.EnsureComponent(tooltipAnchor, out tooltipAnchor, "TooltipAnchor");
        }
    }
}
