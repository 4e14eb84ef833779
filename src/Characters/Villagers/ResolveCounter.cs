/*
 * Shows a villager's total resolve as a colored counter and opens a summary tooltip on hover. The
 * value is recomputed every frame from the race's initial resolve plus the villager's resolve
 * impact. Until SetUp supplies a villager, Update does nothing. The tooltip is force-hidden both
 * on pointer exit and when the component is disabled.
 */
using Rendania.Services;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;


namespace Rendania.Characters.Villagers
{
    public class ResolveCounter : GameMB, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] TMP_Text counter;
        [SerializeField] ResolveTooltip tooltip;

        private Villager villager;


        public void SetUp(Villager villager)
        {
            this.villager = villager;
        }


        void Update()
        {
            if (villager != null)
            {
                // The initial resolve is rounded before the impact is added. For example, an
                // initial resolve of 4.6 becomes 5, and with an impact of -3 the counter shows 2.
                UpdateRaceImpactCounter(villager.raceModel.initialResolve.RoundToInt() + villager.GetResolveImpact());
            }
        }


        void UpdateRaceImpactCounter(int impact)
        {
            counter.text = RichTextService.GetColoredCounter(impact, false, true);
        }


        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            tooltip.Show(RectTransform, villager);
        }


        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            tooltip.ForceHide();
        }


        void OnDisable()
        {
            // Hiding on disable keeps the tooltip from staying open if the counter is deactivated
            // while the pointer is still over it.
            tooltip.ForceHide();
        }


        private void EditorSetUp()
        {
            EnsureComponent(counter, out counter, "Counter");
            EnsureComponent(tooltip, out tooltip, "Tooltip");
        }
    }
}
