// The start (host/): the settlement HUD's views of its state: the reputation and impatience bars with their prompts,
// tooltips and the grace period's timer; the seasonal effects (the HUD and a fresh game's opening panel); the perks; the
// map's conditions and their tooltip's trigger; the hearths' fuel gauge; the water tanks; the races' totals; the chat
// game's roster; the needs overview and its button. Described with the settlement events' view helper
// (SettlementEvents.cs): a field's object is named after it, or at the path after the colon ("." the view itself).
using System.Linq;
using Rendania.View;
using Rendania.View.HUD;
using Rendania.View.HUD.Conditions;
using Rendania.View.HUD.Orders;
using Rendania.View.HUD.Perks;
using Rendania.View.HUD.Rainpunk;
using Rendania.View.HUD.Reputation;
using Rendania.View.HUD.Resolve;
using Rendania.View.HUD.SeasonConditions;
using Rendania.View.HUD.Twitch;
using Rendania.View.UI;
using Rendania.WorldMap.UI;
using UnityEngine;

namespace Rendania.Host
{
    public static partial class Program
    {
        // ---- scene 1: the HUD's views of the settlement's state ----
        static void SettlementStatus(GameObject hud)
        {
            // the reputation (leftward) and impatience (rightward) bars, their markers placed along each side
            EventFields[typeof(ReputationBar)] = "positiveFill:Positive/Bar negativeFill:Negative/Bar segmentsMarkers:Positive/Segments/Marker penaltySegmentsMarkers:Negative/Segments/Marker rewardsMarkers:Positive/Markers/Marker altarMarkers:Positive/AltarMarkers/Marker";
            var bar = EventView<ReputationBar>(hud);
            // a marker is placed in its parent's rect
            foreach (var marker in bar.GetComponentsInChildren<RectTransform>(true).Where(m => m.name == "Marker"))
            {
                for (var t = marker.parent; t != bar.transform; t = t.parent) t.gameObject.AddComponent<RectTransform>();
                marker.gameObject.SetActive(false);
            }
            // a prompt and a tooltip for each bar, and the grace period's timer (shown once impatience is full)
            EventFields[typeof(ReputationBarPrompt)] = "canvas:. canvasGroup:. header desc";
            EventFields[typeof(ReputationBarTooltipTrigger)] = "tooltipAnchor:. tooltipSettings:.";
            foreach (var (name, positive) in new[] { ("Reputation", true), ("Impatience", false) })
            {
                var prompt = (ReputationBarPrompt)EventView(bar.gameObject, name + "Prompt", typeof(ReputationBarPrompt));
                prompt.GetComponent<Canvas>().enabled = false;
                Set(prompt, "positive", positive);
                Set(prompt, "headerText", $"GameUI_ReputationBar_{name}Prompt_Header");
                Set(prompt, "descText", "GameUI_ReputationBar_Prompt_Desc");
                var trigger = (ReputationBarTooltipTrigger)EventView(bar.gameObject, name + "BarTrigger", typeof(ReputationBarTooltipTrigger));
                trigger.GetComponent<TooltipSettingsOverride>().settings = new TooltipSettings();
                Set(trigger, "positive", positive);
                Set(trigger, "headerText", $"GameUI_ReputationBar_{name}Tooltip_Header");
                Set(trigger, "contentText", $"GameUI_ReputationBar_{name}Tooltip_Desc");
            }
            EventFields[typeof(GracePeriodTimer)] = "counter:Timer/Counter";
            EventView(bar.gameObject, "GracePeriodTimer", typeof(GracePeriodTimer));

            // the seasonal effects: reached ones in the HUD's row, those to come in its Future group; each slot's tooltip (their
            // parts as the world map's, host/WorldTooltips.cs)
            EventFields[typeof(SeasonSimpleEffectSlot)] = "icon frame seasonIcon:SeasonIcon/Icon progressBar:Icon/Progress button:. levelText:LevelIcon/Text yearIconParent:YearIcon seasonIconParent:SeasonIcon tooltipTrigger:.";
            EventFields[typeof(SeasonConditionalEffectSlot)] = EventFields[typeof(SeasonSimpleEffectSlot)];
            EventFields[typeof(HorizontalLayout)] = "parent:.";
            EventFields[typeof(SeasonEffectsHUD)] = "presentLayout:Slots futureContainer:Slots/Future futureLayout:Slots/Future simpleSlots:Slots/SeasonSimpleEffectSlot conditionalSlots:Slots/SeasonConditionalEffectSlot simpleFutureSlots:Slots/Future/SeasonSimpleEffectSlot conditionalFutureSlots:Slots/Future/SeasonConditionalEffectSlot";
            TooltipFields[typeof(SeasonConditionalEffectTooltip)] = "resizer:Content/Needs categoriesSlots:Content/Needs/NeedCategoryConditionSlot";
            TooltipFields[typeof(NeedCategoryConditionSlot)] = "label bars:NeedEffectSlotBar";
            TooltipFields[typeof(NeedEffectSlotBar)] = "bar counter:Bar/Counter";
            foreach (var type in new[] { typeof(SeasonSimpleEffectSlot), typeof(SeasonConditionalEffectSlot), typeof(NeedCategoryConditionSlot), typeof(NeedEffectSlotBar) })
                HiddenViews.Add(type);
            SeasonTooltips(EventView<SeasonEffectsHUD>(hud));
            // the opening panel: each season's effects with a bar over them, the map's conditions
            EventFields[typeof(SeasonEffectsInitialPanel)] = "content canvasGroup:. hideButton:Content/Blend blendButton:Content/Blend simpleSlots:Content/Slots/SeasonSimpleEffectSlot conditionalSlots:Content/Slots/SeasonConditionalEffectSlot bars:Content/Bars/DurationBar effectsSlots:Content/Conditions/InitialBiomeEffectSlot";
            EventFields[typeof(DurationBar)] = "rect:. icon bar:.";
            EventFields[typeof(InitialBiomeEffectSlot)] = "slot:. marker";
            EventFields[typeof(NamedRewardSlot)] = "nameText:Name";
            HiddenViews.Add(typeof(DurationBar));
            HiddenViews.Add(typeof(InitialBiomeEffectSlot));
            var initial = EventView<SeasonEffectsInitialPanel>(hud);
            Set(initial, "barSettings", new DurationBarSettings());
            SeasonTooltips(initial);

            // the perks: a slot a perk, the button that shows the ones past the row
            EventFields[typeof(PerksHUD)] = "slots:Slots/PerkSlot layout:Slots expandButton:Button";
            EventFields[typeof(PerkSlot)] = "rect:. effectSlot:. stacksText:StacksBadge/Counter stacksParent:StacksBadge";
            EventFields[typeof(ExpandButton)] = "button:. icon";
            HiddenViews.Add(typeof(PerkSlot));
            // a perk's slot shows the perk's own tooltip
            foreach (var slot in EventView<PerksHUD>(hud).GetComponentsInChildren<EffectSlot>(true)) Set(slot, "disableTooltip", true);

            // the map's conditions (its modifiers, trees, deposits and soil) and the trigger of its resources' tooltip, in the
            // game menu: they read the settlement's services as they are enabled, which the menu's showing does
            var menu = hud.transform.Find("GameMenuPopup/Content").gameObject;
            EventFields[typeof(ConditionsHUD)] = "soilText:Soil/Text resizer:. effectsSlots:EffectSlot foodSlots:Food/WorldFieldResourceSlot resourceSlots:Resources/WorldFieldResourceSlot";
            HiddenViews.Add(typeof(WorldFieldResourceSlot));
            EventView<ConditionsHUD>(menu);
            EventFields[typeof(ResourcesConditionsTooltipTrigger)] = "image:. trigger:.";
            EventView<ResourcesConditionsTooltipTrigger>(menu);

            // the hearths' fuel gauge, the water tanks' bars, the races' totals
            EventFields[typeof(GlobalFireIndicator)] = "fireBar:Mask/ProgressImage fireBarBg:Mask/BG";
            EventView<GlobalFireIndicator>(hud);
            EventFields[typeof(RainpunkHUD)] = "bars:WaterTankHUDBar";
            EventFields[typeof(WaterTankHUDBar)] = "bar:Fill button:. trigger:.";
            HiddenViews.Add(typeof(WaterTankHUDBar));
            EventView<RainpunkHUD>(hud);
            EventFields[typeof(RacesStatsHUD)] = "freeWorkersCounter:BuildersIcon/Counter homelessCounter:HomelessIcon/Counter populationCounter:PopulationIcon/Counter";
            EventView<RacesStatsHUD>(hud);

            // the chat game's roster: a row a faction, a slot a viewer's place
            EventFields[typeof(TwitchHUD)] = "layout:. slots:TwitchFactionSlot";
            EventFields[typeof(TwitchFactionSlot)] = "header layout:Slots slots:Slots/TwitchActorSlot";
            EventFields[typeof(TwitchActorSlot)] = "icon frame alertIcon:Alert cooldownBar:Blend tooltipTrigger:. tooltipSettings:.";
            HiddenViews.Add(typeof(TwitchFactionSlot));
            HiddenViews.Add(typeof(TwitchActorSlot));
            EventView<TwitchHUD>(hud);

            // the needs overview: a row a need family, the races' icons and their reputation a minute; its button
            EventFields[typeof(ResolvePopup)] = "hideButton:HideButton slots:RacesNeedSlot";
            EventFields[typeof(RacesNeedSlot)] = "icon:NeedAmount/Icon amountText:NeedAmount/Text tooltipTriiger:NeedAmount positiveSumText:Positive/Values/SumText negativeSumText:Negative/Values/SumText positiveAmountSlots:Positive/Amount negativeAmountSlots:Negative/Amount";
            EventFields[typeof(RaceIconList)] = "icons:RaceIcon";
            EventFields[typeof(RaceIcon)] = "icon:.";
            EventFields[typeof(RacesReputationsBar)] = "texts:Values/Text";
            var resolve = EventView<ResolvePopup>(hud);
            var content = resolve.transform.Find("Content").gameObject;
            EventView(content, "RaceIconList", typeof(RaceIconList));
            EventView(content, "RacesReputationsBar", typeof(RacesReputationsBar));
            EventFields[typeof(ResolvePopupButton)] = "button:.";
            EventView<ResolvePopupButton>(hud);
        }

        // a seasonal effects view's own tooltips, hidden until a slot shows one
        static void SeasonTooltips(Component view)
        {
            Set(view, "simpleTooltip", TooltipView(view.gameObject, typeof(SeasonSimpleEffectTooltip)));
            Set(view, "conditionalTooltip", TooltipView(view.gameObject, typeof(SeasonConditionalEffectTooltip)));
        }
    }
}
