// The start (host/): the objects of scene 1 that the altar's panel looks up: its pick slots (AltarPickButton), the skip
// and hide buttons, the villagers' checkbox, the race and meta currency toggles;
// and the altar's marker (AltarIndicator). Described with the settlement events'
// view helper (SettlementEvents.cs): a field's object is named after it, or at the path after the colon.
using Rendania.Buildings.Controllers;
using Rendania.Buildings.UI.Altars;
using Rendania.Buildings.View;
using Rendania.View.UI;
using UnityEngine;

namespace Rendania.Host
{
    public static partial class Program
    {
        // ---- scene 1: the altar panel, opened by clicking a finished altar ----
        static void AltarViews(GameObject hud)
        {
            EventFields[typeof(AltarPanel)] = "hideButton:AltarHideButton skipButton:ActiveContent/AltarSkipButton currencyText:ActiveContent/CurrencyText villagersText:ActiveContent/VillagersText activeContent inactiveContent villagersBlend:ActiveContent/Villagers/Blend villagersToggle:ActiveContent/VillagersCheckbox raceSlots:ActiveContent/AltarRaceSlot currencySlots:ActiveContent/AltarCurrencySlot effectsSlots:ActiveContent/AltarEffectSlot";
            EventFields[typeof(AltarEffectSlot)] = "effectSlot button:AltarPickButton buttonTooltipTrigger:AltarPickButton buttonText:AltarPickButton/Text nameText priceText desc particle";
            EventFields[typeof(AltarRaceSlot)] = "button:. counter:Counter/Text icon checkmark";
            EventFields[typeof(AltarMetaCurrencySlot)] = "button:. counter:Counter/Text icon checkmark";
            HiddenViews.Add(typeof(AltarRaceSlot));
            HiddenViews.Add(typeof(AltarMetaCurrencySlot));
            EventView<AltarPanel>(hud);
            // the marker over the altar while a pick waits in the storm: AltarIndicator focuses the altar and opens its panel
            EventFields[typeof(AltarIndicatorController)] = "indicator:AltarIndicator";
            EventFields[typeof(AltarIndicator)] = "button:. progressBar indicator:.";
            EventFields[typeof(WorldIndicator)] = "rect:. arrow:ArrowContainer";
            HiddenViews.Add(typeof(AltarIndicator));
            EventView<AltarIndicatorController>(hud);
        }
    }
}
