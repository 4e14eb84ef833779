// The start (host/): scene 1's markers: the trader's visit at the screen's edge (TraderIndicator: a click focuses its post
// and opens the trader's panel, a right click dismisses it), a glade just opened (GladeIndicator, its tooltip under the
// pointer) and, on the map, each unopened glade's (GladeMarker: its danger, and its contents under the glade info effect);
// and, in the sealed game's seal panel, the next kit's reward and the next plague with its countdown to the storm.
// Described with the settlement events' view helper (SettlementEvents.cs): a field's object is named after it, or at the
// path after the colon.
using Rendania.Buildings.UI.Seals;
using Rendania.Glades;
using Rendania.Glades.Controller;
using Rendania.Glades.View;
using Rendania.Trade.Controller;
using Rendania.Trade.View;
using Rendania.View;
using Rendania.View.HUD;
using Rendania.View.UI;
using Rendania.View.Utils;
using TMPro;
using UnityEngine;

namespace Rendania.Host
{
    public static partial class Program
    {
        static void SettlementMarkers(GameObject hud)
        {
            // the HUD's markers of a world point, pooled by their controllers
            EventFields[typeof(WorldIndicator)] = "rect:. arrow:ArrowContainer";
            EventFields[typeof(TraderIndicatorController)] = "indicators:TraderIndicator";
            EventFields[typeof(TraderIndicator)] = "button:. progressBar icon:Mask/Icon indicator:.";
            HiddenViews.Add(typeof(TraderIndicator));
            EventView<TraderIndicatorController>(hud);
            EventFields[typeof(GladesIndicatorsController)] = "indicators:GladeIndicator";
            EventFields[typeof(GladeIndicator)] = "button:. progressBar indicator:.";
            HiddenViews.Add(typeof(GladeIndicator));
            EventView<GladesIndicatorsController>(hud);

            // the glades' markers on the map, placed at their glades by the controller; the danger icon's sprite a blank
            EventFields[typeof(GladesMarkersController)] = "markers:GladeMarker";
            EventFields[typeof(GladeMarker)] = "content target:TooltipTarget dangerParent:Danger dangerIcon:Danger/IconHolder/Icon dangerInfoParent:Danger/IconHolder/Icon/InfoIcon infoParent:Info rewardChaseBar:RewardChaseBar";
            EventFields[typeof(RewardChaseProgressBar)] = "progressBar counter";
            EventFields[typeof(SpriteProgressBar)] = "fill";
            HiddenViews.Add(typeof(RewardChaseProgressBar));
            var glades = Inactive("GladesMarkers");
            EventView(glades, ".", typeof(GladesMarkersController));
            var marker = glades.GetComponentInChildren<GladeMarker>(true);
            Set(marker, "dangerSprite", Resources.Load<Sprite>("Glades/DangerIcon"));
            Set(marker, "bothDangerTooltipSettings", new TooltipSettings());
            Set(marker, "bothInfoTooltipSettings", new TooltipSettings());
            glades.SetActive(true);

            // the seal panel's next kit's reward, and its plague, whose name is the effect slot's
            var seal = hud.GetComponentInChildren<SealPanel>(true).transform.Find("Content").gameObject;
            EventFields[typeof(SealKitRewardPanel)] = "slot:KitReward";
            EventFields[typeof(SealEffectsPanel)] = "slot:Plague headerText timerText nameText:Plague/Name";
            EventView(seal, "SealKitRewardPanel", typeof(SealKitRewardPanel));
            var plague = (SealEffectsPanel)EventView(seal, "SealEffectsPanel", typeof(SealEffectsPanel));
            Set(plague.GetComponentInChildren<EffectSlot>(true), "displayName", plague.transform.Find("Plague/Name").GetComponent<TMP_Text>());
        }
    }
}
