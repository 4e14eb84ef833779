// The start (host/): the world map's views for its events, seals, capital, home and modifier rewards (scene 3), and the
// capital refund's notice (scene 0).
using System.Collections.Generic;
using Rendania.View;
using Rendania.View.HUD;
using Rendania.View.HUD.Goals;
using Rendania.View.SaveSupport;
using Rendania.View.World.HUD;
using Rendania.Narration.UI;
using Rendania.View.UI;
using Rendania.WorldMap.Controllers;
using Rendania.WorldMap.UI;
using Rendania.WorldMap.UI.WorldEvents;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.UI;

namespace Rendania.Host
{
    public static partial class Program
    {
        // ---- scene 3: the controllers that put events and seals on the map, the pointer that clicks fields, and popups ----
        static void WorldViews(GameObject map, GameObject hud)
        {
            // The event and seal controllers each sit on their own named child of the map.
            Child(map, "WorldEvents").AddComponent<WorldEventsController>();
            Child(map, "WorldSeals").AddComponent<WorldSealsController>();
            // The search includes inactive objects, so a pointer is added only when none exists
            // yet anywhere in the loaded scenes.
            if (Object.FindObjectOfType<WorldMapPointer>(true) == null)
                Set(Child(map, "WorldMapPointer").AddComponent<WorldMapPointer>(), "content", Child(map, "PointerContent"));

            // Popup passes back the popup's own "Content" child through the out parameter; that
            // variable is reused for the rewards popup below.
            var eventPopup = Popup<WorldEventPopup>(hud, out var content);
            Set(eventPopup, "icon", Child(content, "Icon").AddComponent<Image>());
            Set(eventPopup, "hideButton", UIButton(content, "HideButton"));
            Set(eventPopup, "nameText", Text(content, "Name"));
            Set(eventPopup, "description", Text(content, "Description"));
            var decision = Child(content, "Decision").AddComponent<WorldEventDecisionButton>();
            // A null name makes UIButton put the Button on the decision object itself, not on a
            // child.
            Set(decision, "button", UIButton(decision.gameObject, null));
            Set(decision, "text", Text(decision.gameObject, "Text"));
            Set(decision, "trigger", Child(decision.gameObject, "Tooltip").AddComponent<SimpleTooltipRemoteTrigger>());
            Set(eventPopup, "buttons", new List<WorldEventDecisionButton> { decision });

            // The content variable now holds the rewards popup's own Content, not the event
            // popup's.
            var rewardsPopup = Popup<WorldEventRewardsPopup>(hud, out content);
            Set(rewardsPopup, "hideButton", UIButton(content, "CancelButton"));
            Set(rewardsPopup, "header", Text(content, "Header"));
            Set(rewardsPopup, "desc", Text(content, "Desc"));
            // The rewards popup gets one effect slot, with an icon and an "Amount" plate, as its
            // whole list.
            var effect = Child(content, "Effect").AddComponent<CycleEffectSlot>();
            Set(effect, "icon", Child(effect.gameObject, "Icon").AddComponent<Image>());
            Set(effect, "amountText", Plate(effect.gameObject, "Amount"));
            Set(rewardsPopup, "cycleEffectsSlots", new List<CycleEffectSlot> { effect });

            // Each of the builders that follow takes the same HUD.
            CapitalUpgrades(hud);
            CapitalGoals(hud);
            Home(hud);
            ModifierRewards(hud);
        }

        // the rewards of games won beside a negative modifier: the HUD button while one waits, and the popup that offers
        // the world config's rewards, one slot each (its effect, name and pick button)
        static void ModifierRewards(GameObject hud)
        {
            var buttonObject = Child(hud, "ModifiersRewards");
            // The RectTransform goes on the HUD's "ModifiersRewards" object; the Button itself
            // sits on its child "ModifiersRewardsPopupButton".
            buttonObject.AddComponent<RectTransform>();
            Set(buttonObject.AddComponent<ModifiersRewardsPopupButton>(), "button", UIButton(buttonObject, "ModifiersRewardsPopupButton"));
            // The pick popup is built first and handed, at the end, as "popup" to a separate
            // ModifiersRewardsPopup on its own HUD child.
            var pick = Popup<CycleEffectsPickPopup>(hud, out var content);
            Set(pick, "closeButton", UIButton(content, "ModifierRewardsHideButton"));
            // The pick popup's one slot nests an effect slot in its "Effect" child, beside its
            // name, pick button and particle.
            var slot = Child(content, "ModifierRewardSlot").AddComponent<CycleEffectsPickSlot>();
            var effect = Child(slot.gameObject, "Effect").AddComponent<CycleEffectSlot>();
            Set(effect, "icon", Child(effect.gameObject, "Icon").AddComponent<Image>());
            Set(effect, "amountText", Plate(effect.gameObject, "Amount"));
            Set(slot, "effectSlot", effect);
            Set(slot, "button", UIButton(slot.gameObject, "ModifierRewardButton"));
            Set(slot, "nameText", Text(slot.gameObject, "Name"));
            Set(slot, "particle", Child(slot.gameObject, "Particle").AddComponent<ParticleSystem>());
            Set(pick, "slots", new List<CycleEffectsPickSlot> { slot });
            Set(Child(hud, "ModifiersRewardsPopup").AddComponent<ModifiersRewardsPopup>(), "popup", pick);
        }

        // the capital's upgrades: the HUD button, the popup with a structure's column of upgrade slots and the preview
        // that buys the picked upgrade
        static void CapitalUpgrades(GameObject hud)
        {
            MenuButton<CapitalUpgradesPopupButton>(hud);
            var popup = Popup<CapitalUpgradePopup>(hud, out var content);
            Set(popup, "closeButton", UIButton(content, "CloseButton"));
            Set(popup, "scrollRect", Child(content, "ScrollView").AddComponent<ScrollRect>());
            // The layout gets a new Layout instance as its value.
            Set(popup, "layout", new CapitalUpgradePopup.Layout());
            // The structure slot gets its own RectTransform; its progress bar and fill are
            // separate children.
            var structure = Child(content, "Structure").AddComponent<StructureUpgradeSlot>();
            Set(structure, "rect", structure.gameObject.AddComponent<RectTransform>());
            Set(structure, "verticalBar", Child(structure.gameObject, "ProgressBar").AddComponent<RectTransform>());
            Set(structure, "barFill", Child(structure.gameObject, "Fill").AddComponent<RectTransform>());
            // One upgrade slot sits inside the one structure slot, and that structure is the
            // popup's only entry.
            var slot = Child(structure.gameObject, "CapitalUpgradeSlot").AddComponent<CapitalUpgradeSlot>();
            Set(slot, "rect", slot.gameObject.AddComponent<RectTransform>());
            Set(slot, "button", slot.gameObject.AddComponent<Button>());
            Set(slot, "icon", Child(slot.gameObject, "Icon").AddComponent<Image>());
            Set(slot, "frame", Child(slot.gameObject, "Frame").AddComponent<Image>());
            Set(slot, "checkmark", Child(slot.gameObject, "Checkmark"));
            var price = Child(slot.gameObject, "ResourcesPoints");
            Set(slot, "priceParent", price);
            // The price list holds a "Currency" child of ResourcesPoints, built by CurrencySlot.
            Set(slot, "priceSlots", new List<MetaCurrencySlot> { CurrencySlot(price) });
            Set(slot, "unlockEffect", Child(slot.gameObject, "UnlockEffect").AddComponent<ParticleSystem>());
            var highlight = Child(slot.gameObject, "Highlight").AddComponent<UIHighlight>();
            Set(highlight, "image", highlight.gameObject.AddComponent<Image>());
            Set(slot, "highlight", highlight);
            Set(structure, "slots", new List<CapitalUpgradeSlot> { slot });
            Set(popup, "slots", new List<StructureUpgradeSlot> { structure });
            // The popup has a single level badge, with its own RectTransform and a "LevelText"
            // text.
            var badge = Child(content, "LevelBadge").AddComponent<CapitalUpgradeLevelBadge>();
            Set(badge, "rect", badge.gameObject.AddComponent<RectTransform>());
            Set(badge, "levelText", Text(badge.gameObject, "LevelText"));
            Set(popup, "levelBadges", new List<CapitalUpgradeLevelBadge> { badge });
            // The preview is built under the same content as the popup's slots.
            UpgradePreview<CapitalUpgradePreview>(content);
            // the summary of the meta perks, a row (label, value) a perk, rebuilt as the popup shows
            var perks = Child(content, "MetaPerksSummaryPanel").AddComponent<MetaPerksSummaryPanel>();
            var row = Child(perks.gameObject, "PerkSlot").AddComponent<LabelValueSlot>();
            Set(row, "label", Text(row.gameObject, "Label"));
            Set(row, "value", Text(row.gameObject, "Value"));
            Set(perks, "slots", new List<LabelValueSlot> { row });
        }

        // the capital's goals: the HUD button, the goals popup, whose slots claim the rewards of the goals met, the tracked
        // goals' list, and the rewards popup that grants them (the level's bar, the rewards, RewardsCloseButton)
        static void CapitalGoals(GameObject hud)
        {
            // MenuButton returns the button component, so the tooltip trigger goes on the button's
            // own object.
            var button = MenuButton<CapitalGoalsButton>(hud);
            Set(button, "tooltipTrigger", button.gameObject.AddComponent<SimpleTooltipRemoteTrigger>());
            // WorldRecords later finds this popup under the HUD by its type, inactive ones
            // included, so this must run before it.
            Pop<Rendania.WorldMap.UI.Goals.GoalsPopup>(hud);
            // the tracked goals' list, in a panel that hides while a field's embark screen is open
            var tracked = Ui<WorldGoalsHUD>(hud, "WorldGoalsHUD");
            var panel = Ui<AnimatedPanel>(tracked.gameObject, "Panel");
            // The panel's own RectTransform is both the position target and the scale target.
            Set(panel, "positionTarget", panel.GetComponent<RectTransform>());
            Set(panel, "scaleTarget", panel.GetComponent<RectTransform>());
            Set(panel, "animatePosition", true);
            Set(tracked, "panel", panel);
            Set(tracked, "hud", Fill(Ui<GoalsHUD>(panel.gameObject, "GoalsHUD")));

            var rewards = Popup<MetaRewardsPopup>(hud, out var content);
            Set(rewards, "expBar", Child(content, "ExpBar").AddComponent<Slider>());
            // Each field name becomes its child's name by upper-casing the first letter:
            // "levelText" gives "LevelText" and "gainedExpText" gives "GainedExpText".
            foreach (var name in new[] { "levelText", "expText", "gainedExpText" })
                Set(rewards, name, Text(content, char.ToUpper(name[0]) + name.Substring(1)));
            // The upgrades slot, close button and single reward slot all come from the same
            // rewards content.
            Set(rewards, "upgradesSlot", Slot<Rendania.View.HUD.Result.ProgressionSlot>(content, "Upgrades"));
            Set(rewards, "closeButton", UIButton(content, "RewardsCloseButton"));
            Set(rewards, "rewardsSlots", new List<MetaRewardSlot> { RewardSlot(content) });
        }

        // the preview of the picked upgrade: its name, rewards and price, and the UnlockButton that buys it
        static void UpgradePreview<T>(GameObject content) where T : CapitalUpgradePreview
        {
            // The preview's main content and its "EmptyText" are sibling children of "Preview".
            var preview = Child(content, "Preview").AddComponent<T>();
            var main = Child(preview.gameObject, "Content");
            Set(preview, "mainContent", main);
            Set(preview, "emptyContent", Child(preview.gameObject, "EmptyText"));
            Set(preview, "nameText", Text(main, "Name"));
            var unlock = Child(main, "UnlockButton");
            // The RectTransform is added before ButtonAdv, on the UnlockButton object itself.
            unlock.AddComponent<RectTransform>();
            Set(preview, "unlockButton", unlock.AddComponent<ButtonAdv>());
            // An empty array means the preview is given no layout groups.
            Set(preview, "layouts", new VerticalLayoutGroup[0]);
            var reward = Child(main, "Reward").AddComponent<MetaRewardPreviewSlot>();
            Set(reward, "icon", Child(reward.gameObject, "Icon").AddComponent<Image>());
            Set(reward, "nameText", Text(reward.gameObject, "Name"));
            Set(reward, "descText", Text(reward.gameObject, "Desc"));
            Set(reward, "label", Text(reward.gameObject, "Label"));
            Set(reward, "interactButton", UIButton(reward.gameObject, "PreviewButton"));
            Set(preview, "rewardsSlots", new List<MetaRewardPreviewSlot> { reward });
            // This "Currency" slot is made under main, not under ResourcesPoints as the upgrade
            // slot's price is.
            Set(preview, "priceSlots", new List<MetaCurrencySlot> { CurrencySlot(main) });
        }

        /// <summary>
        /// Each call makes a child named "Currency" under the given parent, gives it a
        /// RectTransform and returns its MetaCurrencySlot with an icon and a "Counter" plate.
        /// </summary>
        static MetaCurrencySlot CurrencySlot(GameObject parent)
        {
            var go = Child(parent, "Currency");
            go.AddComponent<RectTransform>();
            var slot = go.AddComponent<MetaCurrencySlot>();
            Set(slot, "icon", Child(go, "Icon").AddComponent<Image>());
            Set(slot, "counter", Plate(go, "Counter"));
            return slot;
        }

        /// <summary>
        /// The plate's toResize is its own RectTransform, and its text comes from its child named
        /// "Text".
        /// </summary>
        static TextPlate Plate(GameObject parent, string name)
        {
            var go = Child(parent, name);
            var plate = go.AddComponent<TextPlate>();
            Set(plate, "toResize", go.AddComponent<RectTransform>());
            Set(plate, "textMesh", Text(go, "Text"));
            return plate;
        }

        // the home: its HUD button, the pick of the narrator's hand, and the popup where the NPC talks
        static void Home(GameObject hud)
        {
            // The button's topics marker and tooltip trigger are children of the button's own
            // object.
            var button = MenuButton<HomePopupButton>(hud);
            Set(button, "topicsMarker", Child(button.gameObject, "Marker"));
            Set(button, "trigger", Child(button.gameObject, "Tooltip").AddComponent<SimpleTooltipRemoteTrigger>());

            var genderPopup = Popup<GenderPickPopup>(hud, out var content);
            Set(genderPopup, "hideButton", UIButton(content, "HideButton"));
            // One gender slot, with its Button on the slot itself, is the popup's whole slots
            // array.
            var gender = Child(content, "GenderPickSlot").AddComponent<GenderPickSlot>();
            Set(gender, "button", UIButton(gender.gameObject, null));
            Set(genderPopup, "slots", new[] { gender });

            var homePopup = Popup<HomePopup>(hud, out content);
            // An empty array means the home popup starts with no decorations.
            Set(homePopup, "decorations", new BaseHomeDecoration[0]);
            var npc = Child(content, "NPCPanel").AddComponent<NPCPanel>();
            var talk = Child(npc.gameObject, "Dialogue");
            Set(npc, "button", UIButton(talk, null));
            Set(npc, "npcName", Text(talk, "Name"));
            Set(npc, "npcLabel", Text(talk, "Label"));
            // The typer sits on the "Text" child, and its text mesh on that child's own "TextMesh"
            // child.
            var typer = Child(talk, "Text").AddComponent<TextTyper>();
            Set(typer, "textMesh", Text(typer.gameObject, "TextMesh"));
            Set(npc, "textTyper", typer);
            Set(npc, "pageMarker", Child(talk, "PageMarker"));
            var branch = Child(npc.gameObject, "Branch").AddComponent<BranchPanel>();
            // The vertical layout's parent is the branch object's own RectTransform.
            var layout = branch.gameObject.AddComponent<VerticalLayout>();
            Set(layout, "parent", branch.gameObject.AddComponent<RectTransform>());
            Set(branch, "layout", layout);
            // The branch panel's only choice slot gets a RectTransform, a "Label" text and a
            // "Button" child.
            var choice = Child(branch.gameObject, "ChoiceSlot").AddComponent<ChoiceSlot>();
            choice.gameObject.AddComponent<RectTransform>();
            Set(choice, "text", Text(choice.gameObject, "Label"));
            Set(choice, "button", UIButton(choice.gameObject, "Button"));
            Set(branch, "slots", new List<ChoiceSlot> { choice });
            Set(npc, "branchPanel", branch);
            // An empty array means the NPC panel is given no body parts.
            Set(npc, "bodyParts", new BodyPart[0]);
            Set(homePopup, "npcPanel", npc);
        }

        // ---- scene 0: the notice that meta loading waits on while a removed capital upgrade is refunded ----
        static void CapitalRefundNotice(GameObject menu)
        {
            // Only the confirm button is wired; the popup's content is then added to questions.
            Set(Popup<CapitalSaveSupportPopup>(menu, out var content), "confirmButton", UIButton(content, "Confirm"));
            questions.Add(content);
        }

        // a popup named after its class, shown over its hidden "Content"
        static T Popup<T>(GameObject parent, out GameObject content) where T : Component
        {
            // The object is named after the type: Popup<WorldEventPopup> makes "WorldEventPopup"
            // with a child "Content".
            var go = Child(parent, typeof(T).Name);
            content = Child(go, "Content");
            var popup = Backdrop(go.AddComponent<T>());
            // The content's RectTransform is set as the popup's content before the content is
            // switched off, so each popup starts with its content hidden.
            Set(popup, "content", content.AddComponent<RectTransform>());
            content.SetActive(false);
            return popup;
        }

        static Button UIButton(GameObject parent, string name)
        {
            // A null name uses the parent itself; the RectTransform is added only when the object
            // lacks one, so none is added twice.
            var go = name == null ? parent : Child(parent, name);
            if (go.GetComponent<RectTransform>() == null) go.AddComponent<RectTransform>();
            return go.AddComponent<Button>();
        }

    }
}
