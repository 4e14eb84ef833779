// The start (host/): the world map's tooltips (scene 3): the register under the world HUD that holds the shared views
// and the world map's own, each described as host/Tooltips.cs describes a tooltip (an object for every field that its
// Show reads, at the path after a colon), and the controller that shows the tooltip of the field under the pointer.
using System;
using System.Collections.Generic;
using Rendania.Controller;
using Rendania.View;
using Rendania.View.HUD;
using Rendania.View.HUD.SeasonConditions;
using Rendania.View.Menu.Pick;
using Rendania.WorldMap.UI;
using Rendania.WorldMap.UI.CustomGames;
using Rendania.WorldMap.UI.FieldPanel;
using Rendania.WorldMap.UI.Perks;
using UnityEngine;

namespace Rendania.Host
{
    public static partial class Program
    {
        static readonly Dictionary<Type, string> WorldTooltipFields = new()
        {
            // the field under the pointer: a field to embark from (its biome, the least difficulty, its effects, a win's
            // fragments and currencies), a text (out of reach, hidden, an event), a town, a seal, a modifier
            [typeof(WorldFieldTooltip)] = "nameText:Content/Header/Name descText:Content/Header/Desc fragmentsSlot:Content/Fragments negativeModifierRewardsSlot:Content/ModifierRewards fieldEffects:Content/Effects/EffectSlot metaCurrenciesSlots:Content/Foot/MetaCurrencySlot",
            [typeof(SealFragmentsSlot)] = "counter",
            [typeof(NegativeModifierRewardsSlot)] = "counter",
            [typeof(MetaCurrencySlot)] = "icon counter rect:.",
            [typeof(WorldFieldTextTooltip)] = "headerText:Content/Name descText:Content/Desc",
            [typeof(WorldFieldCityTooltip)] = "icon:Content/Icon nameText:Content/Name labelText:Content/Label gridLayout:Content/WantedGoods wantedGoods:Content/WantedGoods/WantedGoodSlot tradeRoutesElements:Content/TradeRoutesHeader",
            [typeof(WantedGoodSlot)] = "icon",
            [typeof(WorldFieldSealTooltip)] = "nameText:Content/Header/Name descText:Content/Desc diffText:Content/Requirements/Diff fragmentsText:Content/Requirements/Fragments rewardsText:Content/Rewards/Desc cycleText:Content/Consequences/Desc completedMarker:Content/Consequences/CompletedMarker",
            [typeof(WorldFieldIronmanSealTooltip)] = "nameText:Content/Header/Name diffText:Content/Requirements/Diff fragmentsText:Content/Requirements/Fragments",
            [typeof(WorldFieldModifierTooltip)] = "nameText:Content/Name labelText:Content/Label descText:Content/Desc effect:Content/Effect",
            // the capital: a structure on the map (its level), an upgrade (its level and rewards, a row each); a cycle perk
            [typeof(CapitalStructureTooltip)] = "icon:IconParent/Mask/Icon nameText:Name levelText:Label descText:Desc",
            [typeof(CapitalUpgradeTooltip)] = "nameText:Name labelText:Label icon:IconParent/Icon resizer:. slots:RewardSlot",
            [typeof(SimpleVerticalResizer)] = "targetRect:.",
            [typeof(CapitalUpgradeTooltipSlot)] = "icon frame nameText:Name",
            [typeof(CyclePerkTooltip)] = "nameText:Name descText:Desc labelText:Label icon:IconParent/Icon frame:IconParent/BG footnoteParent:Footnote footnoteText:Footnote/Text",
            // the custom game's seasonal effects, as their models tell them: a simple one, a conditional one (its villagers' effect)
            [typeof(SeasonSimpleEffectTooltip)] = "icon:Content/Icon frame:Content/Icon/Frame nameText:Content/Name descText:Content/Desc labelText:Content/Label footnoteParent:Content/Footnote seasonText:Content/Condition/SeasonText hostilityText:Content/Condition/HostilityText seasonIcon:Content/Condition/SeasonIcon",
            [typeof(BaseSeasonConditionalEffectTooltip)] = "icon:Content/Header/Icon frame:Content/Header/Icon/Frame nameText:Content/Header/Name descText:Content/Header/Desc labelText:Content/Header/Label seasonText:Content/Condition/SeasonText hostilityText:Content/Condition/HostilityText seasonIcon:Content/Condition/SeasonIcon perkSlot:Content/Effect statusText:Content/Needs/StatusText",
            [typeof(NeedPerkSlot)] = "icon nameText descText affectedText",
            // a difficulty (the field panel's icon, the pickers): its seasonal effects, hostility and ascension modifiers;
            // the pick screen's preparation points
            [typeof(DifficultyTooltip)] = "nameText:Name descText:Desc negativeEffects:StatusTexts/NegativeEffects/Status positiveEffects:StatusTexts/PositiveEffects/Status effectsRange:StatusTexts/EffectsRange/Status hostilityMultiplayer:StatusTexts/HostilityMultiplayer/Status maxHostility:StatusTexts/MaxHostility/Status resizer:. ascensionSlots:AscensionSlot",
            [typeof(DifficultyTooltipAscensionSlot)] = "label desc:Desc",
            [typeof(PreparationPointsTooltip)] = "sum:Content/Sum/Value basePoints:Content/Base/Value upgradesPonts:Content/Upgrades/Value distancePoints:Content/Distance/Value",
        };

        // ---- scene 3: the world HUD's register, and the controller of the field under the pointer, at its anchor ----
        static void WorldTooltips(GameObject hud)
        {
            var register = Ui<TooltipsRegister>(hud, "Tooltips").gameObject;
            SharedTooltips(register);
            foreach (var type in new[] { typeof(WorldFieldTooltip), typeof(WorldFieldTextTooltip), typeof(WorldFieldCityTooltip), typeof(WorldFieldSealTooltip),
                typeof(WorldFieldIronmanSealTooltip), typeof(WorldFieldModifierTooltip), typeof(CapitalStructureTooltip), typeof(CapitalUpgradeTooltip),
                typeof(CyclePerkTooltip), typeof(StaticSeasonSimpleEffectTooltip), typeof(StaticSeasonConditionalEffectTooltip),
                typeof(DifficultyTooltip), typeof(PreparationPointsTooltip) })
                TooltipView(register, type);
            var controller = Ui<WorldMapTooltipsController>(hud, "WorldMapTooltipsController");
            Set(controller, "anchor", Ui<RectTransform>(controller.gameObject, "TooltipsAnchor"));
            var settings = controller.gameObject.AddComponent<TooltipSettingsOverride>();
            settings.settings = new TooltipSettings();
            Set(controller, "settings", settings);
            // what takes the pointer under the HUD is a UI object with its RectTransform, as the engine's UI objects are:
            // a tooltip is put beside it
            foreach (var part in hud.GetComponentsInChildren<UnityEngine.EventSystems.IPointerEnterHandler>(true))
                if (part is Component c && c.GetComponent<RectTransform>() == null) c.gameObject.AddComponent<RectTransform>();
        }
    }
}
