/*
 * Summarizes, for one race, the resolve effects that ResolveService classifies as other, in the
 * positive or negative category chosen by positiveCategory. Every frame it shows their combined
 * impact; when no such effect exists, it greys the icon and hides the number. Hovering moves the
 * detail tooltip to the top-edge anchor given in SetUp and shows it.
 */
using System.Linq;
using Rendania.Characters.UI;
using Rendania.Model;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rendania.View.HUD
{
    public class RaceOtherEffectsSlot : GameMB, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] TMP_Text impactText;
        [SerializeField] Image icon;
        [SerializeField] ResolveOtherEffectsTooltip tooltip;
        [SerializeField] bool positiveCategory;

        RaceModel race;
        Transform topEdgeAnchor;

        public void SetUp(RaceModel race, Transform topEdgeAnchor)
        {
            this.race = race;
            this.topEdgeAnchor = topEdgeAnchor;

            // Refreshes before activation, so the slot never appears with stale values.
            Update();

            SetActive(true);
        }

        void Update()
        {
            UpdateTexts();
            AdjustToAmount(GetOthersAmount());
        }

        void UpdateTexts()
        {
            impactText.text = RichTextService.GetFormatedCounter(ResolveService.GetOthersImpact(race.Name, positiveCategory));
        }

        void AdjustToAmount(int amount)
        {
            icon.material = amount > 0 ? null : Prefabs.UIGreyscaleMaterial;
            impactText.enabled = amount > 0;
        }

        int GetOthersAmount()
        {
            // Counts entries in the race's effect map that pass ShouldDisplayAsOther for this
            // slot's category; a count of zero switches the slot to its greyed state without a
            // number.
            return ResolveService.Effects[race.Name].Count(e => ResolveService.ShouldDisplayAsOther(e.Key, e.Value, positiveCategory));
        }

        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            tooltip.transform.position = topEdgeAnchor.position;
            tooltip.Show(race, positiveCategory);
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            tooltip.Hide(race);
        }

        void EditorSetUp()
        {
            this.EnsureComponent(icon, out icon, "Icon");
            this.EnsureComponent(impactText, out impactText, "AverageText");
            this.EnsureComponent(tooltip, out tooltip, "OtherEffectsTooltip");
        }
    }
}
