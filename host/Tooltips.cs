// The start (host/): the tooltip views that a scene's TooltipsRegister registers for the slots that ask the tooltips
// service for them. Each gets, for every serialized field that its Show/SetUp reads, an object of its own under it, as
// the settlement's event views do (host/SettlementEvents.cs): named after the field, or at the path after a colon.
// Their settings override holds the inspector's defaults (animated, the delays of Settings' tooltipsConfig).
using System;
using System.Collections.Generic;
using Rendania.Characters.UI;
using Rendania.Glades.View;
using Rendania.MapObjects.Tooltips;
using Rendania.View;
using Rendania.View.HUD;
using Rendania.View.HUD.Conditions;
using Rendania.View.HUD.Construction;
using Rendania.View.HUD.Orders;
using Rendania.View.HUD.Perks;
using Rendania.View.HUD.TradeRoutes;
using Rendania.View.Utils;
using Rendania.WorldMap.UI;
using Rendania.WorldMap.UI.CustomGames;
using UnityEngine;

namespace Rendania.Host
{
    public static partial class Program
    {
        static readonly Dictionary<Type, string> TooltipFields = new()
        {
            // the shared views: the settlement's and the world map's slots ask for them
            [typeof(ModelTooltip)] = "nameText:Name descText:Desc labelText:Label footnoteParent:Footnote footnoteText:Footnote/Text labelBG descResizer:Desc icon:IconParent/Icon",
            [typeof(TextSizer)] = "text:.",
            [typeof(EffectTooltip)] = "nameText:Name descText:Desc labelText:Label footnoteParent:Footnote footnoteText:Footnote/Text frame:IconParent/BG icon:IconParent/Icon storageParent:StorageCounter storageCoutner:StorageCounter/Counter",
            [typeof(GoodTooltip)] = "nameText:Name descText:Desc labelText:Label storageParent:StorageCounter storageCoutner:StorageCounter/Counter footnoteParent:Footnote footnoteText:Footnote/Text icon:IconParent/Icon",
            [typeof(SimpleTooltip)] = "bothContent header:BothContent/Header desc:BothContent/Desc footnote:Footnote/Text descOnlyContent descOnly:DescOnlyContent/Desc",
            [typeof(GoodsListTooltip)] = "resizer:Slots slots:Slots/GoodSlot",
            // the settlement's HUD and buildings' panels
            [typeof(BuildButtonTooltip)] = "nameText:Name descText:Desc amountText:Amount selectKeyParent:Footnote/SelectText selectKeyText:Footnote/SelectText previewKeyParent:Footnote/PreviewText footnoteParent:Footnote icon:Image moveableIcon:MoveableIcon rt:. recipesPanel:Recipes slots:Slots/RangeGoodSlot layoutGroups*0",
            [typeof(RangeGoodSlot)] = "icon counter:Counter/Text",
            [typeof(BuildButtonTooltipRecipesPanel)] = "slots:Slot",
            [typeof(BuildButtonTooltipRecipesPanelSlot)] = "icon iconGradeOwned:Icon/Grade newMarker:New upgradeMarker:Upgrade downgradeMarker:Downgrade",
            [typeof(PerkTooltip)] = "nameText:Name descText:Desc labelText:Label icon:IconParent/Icon storageParent:StorageCounter storageCoutner:StorageCounter/Counter descSizer:Desc",
            [typeof(PerkTooltipStatePanel)] = "slots:Slot layout:.",
            [typeof(SimpleTextSlot)] = "text:.",
            [typeof(VerticalLayout)] = "parent:.",
            [typeof(EffectsListTooltip)] = "headerText:Header resizer:Slots slots:Slots/EffectSlot",
            [typeof(OrderObjectiveTooltip)] = "nameText:Name descText:Desc descResizer:Desc icon:IconParent/Icon storageParent:StorageCounter storageCoutner:StorageCounter/Counter",
            [typeof(IngredientsListTooltip)] = "resizer:Slots slots:Slots/GoodSlot",
            [typeof(IngredientsMenu)] = "backgroundButton:InputBG slots:Slots/IngredientsMenuSlot",
            [typeof(IngredientsMenuSlot)] = "highlight button:. slot:. prioCounter:Prio/Text",
            [typeof(UIHighlight)] = "image:.",
            [typeof(SegmentsTooltip)] = "layout:List segments:List/TooltipSegment",
            [typeof(TooltipSegment)] = "header desc",
            [typeof(ResourcesConditionsTooltip)] = "soilText:Soil/Text depositsSlots:Deposits/Slot treesSlots:Trees/Slot",
            [typeof(WorldFieldResourceSlot)] = "icon",
            [typeof(RaceNeedTooltip)] = "icon:IconParent/Icon nameText:Name labelText:Label descText:Desc affectedText:StatusTexts/Affected unaffectedText:StatusTexts/Unaffected availableCounter:StatusTexts/Available/Counter affectedCounter:StatusTexts/Affected/Counter unaffectedCountr:StatusTexts/Unaffected/Counter averageResolveCounter:ResolveTexts/Average/Counter maxResolveCounter:ResolveTexts/Max/Counter",
            [typeof(RaceResolveBarTooltip)] = "headerText:LabelBG/Header descText:StatusTexts/Desc resolve:StatusTexts/CurrentResolve/Status targetText:StatusTexts/TargetResolve/Status gainedReputation:StatusTexts/ReputationGained/Status reputationTreshold:StatusTexts/ReputationTreshold/Status",
            [typeof(RaceResolveEffectTooltip)] = "icon:IconParent/Icon nameText:Name labelText:Label descText:Desc affectedText:StatusTexts/Affected affectedCounter:StatusTexts/Affected/Counter averageResolveCounter:ResolveTexts/Average/Counter maxResolveCounter:ResolveTexts/Max/Counter resolveTexts:ResolveTexts/Average/Counter",
            [typeof(TradeTownSlotTooltip)] = "nameText:Name typeText:Type/Value standingText:Standing/Value progressText:Progress/Value factionText:Faction/Value distanceText:Distance/Value",
            [typeof(ActiveRouteSlotTooltip)] = "nameText:Name good:Slots/Good fuel:Slots/Fuel price:Slots/Price",
            // the storage's good (a grid slot's right click): its texts, icon, the toggles that track and limit it, the limit
            [typeof(SimpleStorageGoodSlotTooltip)] = "backgroundButton:BG cancelButton:Cancel trackedToggle:Good/Track/Toggle limitToggle:Good/Limit/Toggle inputField:Good/Limit/InputField nameText:Good/Name descText:Good/Desc labelText:Good/Label icon:Good/IconParent/Icon",
            // the settlement's map objects, under the pointer
            [typeof(WorldTooltip)] = "settingsOverride:. rect:.",
            [typeof(BuildingTooltip)] = "nameText:Content/Name descText:Content/Desc labelText:Content/Label icon:Content/IconParent/Icon",
            [typeof(BuildingConstructionTooltip)] = "requirementsSlots:Content/RangeGoodSlot",
            [typeof(BuildingRemovalTooltip)] = "nameText:Content/Name labelText:Content/Label icon:Content/IconParent/Icon removalPossibleParent:Content/RemovePossiblePanel removalInpossibleParent:Content/RemoveNotPossiblePanel slots:Content/RemovePossiblePanel/GoodSlot",
            [typeof(FieldTooltip)] = "nameText:Content/Name descText:Content/Desc",
            [typeof(NaturalResourceTooltip)] = "nameText:Content/Name descText:Content/Desc chargesText:Content/Charges/Counter sourcesText:Content/Sources chargesBar:Content/Charges/ProgressBar mainProduct:Content/Slots/GoodSlot extraProducts:Content/Slots/GoodSlotChance",
            [typeof(OreTooltip)] = "nameText:Content/Name descText:Content/Desc chargesText:Content/Charges/Counter sourcesText:Content/Sources chargesBar:Content/Charges/ProgressBar mainProduct:Content/Slots/GoodSlot extraProducts:Content/Slots/GoodSlotChance",
            [typeof(ResourceDepositTooltip)] = "nameText:Content/Name descText:Content/Desc chargesText:Content/Charges/Counter sourcesText:Content/Sources chargesBar:Content/Charges/ProgressBar mainProduct:Content/Slots/GoodSlot extraProducts:Content/Slots/GoodSlotChance",
            [typeof(GoodSlotChance)] = "slot:. chance",
            [typeof(GladeIndicatorTooltip)] = "view:.",
            [typeof(GladeIndicatorWorldTooltip)] = "view:.",
            [typeof(GladeIndicatorTooltipView)] = "slots:Slot",
            [typeof(GladeIndicatorSlot)] = "bg:BG image:Icon textMesh:Text counterText:StacksBadge/Counter counterParent:StacksBadge",
            [typeof(SimpleWorldTooltip)] = "header desc",
        };

        // ---- the tooltips that both the settlement's HUD and the world map register ----
        static void SharedTooltips(GameObject register)
        {
            foreach (var type in new[] { typeof(ModelTooltip), typeof(EffectTooltip), typeof(GoodTooltip), typeof(SimpleTooltip), typeof(GoodsListTooltip) })
                TooltipView(register, type);
        }

        // ---- scene 1: the settlement's own tooltips, beside the shared ones under the HUD's register; the controller that
        // shows the tooltip of the map object under the pointer, and the HUD as the canvas that world tooltips are put on ----
        static void SettlementTooltips(GameObject hud)
        {
            var register = hud.transform.Find("Tooltips").gameObject;
            foreach (var type in new[] { typeof(BuildButtonTooltip), typeof(EffectsListTooltip), typeof(OrderObjectiveTooltip),
                typeof(IngredientsListTooltip), typeof(IngredientsMenu), typeof(SegmentsTooltip), typeof(ResourcesConditionsTooltip), typeof(RaceNeedTooltip),
                typeof(RaceResolveBarTooltip), typeof(RaceResolveEffectTooltip), typeof(TradeTownSlotTooltip), typeof(ActiveRouteSlotTooltip),
                typeof(BuildingTooltip), typeof(BuildingConstructionTooltip), typeof(BuildingRemovalTooltip), typeof(FieldTooltip),
                typeof(NaturalResourceTooltip), typeof(OreTooltip), typeof(ResourceDepositTooltip), typeof(GladeIndicatorTooltip),
                typeof(GladeIndicatorWorldTooltip), typeof(SimpleWorldTooltip), typeof(SimpleStorageGoodSlotTooltip) })
                TooltipView(register, type);
            // the perk's two lists of its hooks' states, each its own kind
            var perk = TooltipView(register, typeof(PerkTooltip));
            Set(perk, "applyStatePanel", EventView(perk.gameObject, "ApplyStates", typeof(ApplyStatePanel)));
            Set(perk, "removeStatePanel", EventView(perk.gameObject, "RemovalStates", typeof(RemovalStatePanel)));

            var controller = Inactive("MapObjectsTooltipsController");
            controller.AddComponent<MapObjectsTooltipsController>();
            // registered from outside the canvas, which the UI's lock hides (a sealed game's end)
            Set(controller.AddComponent<CanvasRegister>(), "canvas", hud.GetComponent<Canvas>());
            controller.SetActive(true);
        }

        // a tooltip under the register, hidden until a slot shows it
        static Component TooltipView(GameObject register, Type type)
        {
            var tooltip = (Component)EventView(register, type.Name, type);
            (tooltip.GetComponent<TooltipSettingsOverride>() ?? tooltip.gameObject.AddComponent<TooltipSettingsOverride>()).settings = new TooltipSettings();
            tooltip.gameObject.SetActive(false);
            return tooltip;
        }
    }
}
