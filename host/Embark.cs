// The start (host/): the objects of scene 3 that a returning player's embark goes through: the pointer that clicks
// world fields, and the embark screen (its buildings pick screen with the embark bonuses offered and picked and the
// confirm button, the field panel with the caravans and the summary, the difficulty picker, the town name, the cancel
// button).
using System.Collections.Generic;
using Rendania.View;
using Rendania.View.HUD;
using Rendania.View.HUD.SeasonConditions;
using Rendania.View.World.HUD;
using Rendania.WorldMap.UI.Goals;
using Rendania.View.Menu.Pick;
using Rendania.View.UI;
using Rendania.WorldMap.Controllers;
using Rendania.WorldMap.UI;
using Rendania.WorldMap.UI.FieldPanel;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.UI;

namespace Rendania.Host
{
    public static partial class Program
    {
        // ---- scene 3: the field pointer and the embark screen ----
        static void EmbarkViews(GameObject map)
        {
            // Looks for a WorldMapPointer anywhere in the scene, counting inactive objects too,
            // and builds one under the map only when none is found. A second call therefore leaves
            // the existing pointer alone. A new pointer gets the map's PointerContent child as its
            // content.
            if (Object.FindObjectOfType<WorldMapPointer>(true) == null)
                Set(Child(map, "WorldMapPointer").AddComponent<WorldMapPointer>(), "content", Child(map, "PointerContent"));

            // The root stays inactive until the end of this method, after every reference on the
            // screen and its panels has been wired. Its components first run on a finished tree,
            // and no field is still empty when the root switches on.
            var root = Inactive("EmbarkScreen");
            root.AddComponent<Canvas>();
            var screen = root.AddComponent<EmbarkScreen>();
            // Gathers each AnimatedPanel that the local Panel function makes. After the biome
            // panel is taken back out, this list becomes the screen's toShow array.
            var shown = new List<AnimatedPanel>();

            // a UI object under parent, with a RectTransform
            GameObject Ui(GameObject parent, string name)
            {
                // Every UI element built here goes through this function, so each gets a
                // RectTransform before any other component is added to it.
                var go = Child(parent, name);
                go.AddComponent<RectTransform>();
                return go;
            }
            // Text and Trigger both build on Ui, so the text or trigger sits on a new child of its
            // own rather than on the parent.
            TMP_Text Text(GameObject parent, string name) => Ui(parent, name).AddComponent<TextMeshProUGUI>();
            T Trigger<T>(GameObject parent, string name) where T : Component => Ui(parent, name).AddComponent<T>();
            // a panel that the screen shows and hides, hidden at first
            GameObject Panel(GameObject parent, string name)
            {
                var go = Ui(parent, name);
                var panel = go.AddComponent<AnimatedPanel>();
                var rect = go.GetComponent<RectTransform>();
                // The panel moves and scales its own RectTransform, with position animation
                // switched on.
                Set(panel, "positionTarget", rect);
                Set(panel, "scaleTarget", rect);
                Set(panel, "animatePosition", true);
                // The panel is registered in shown before it is hidden, so every panel made here
                // starts inactive and waits for the screen to show it.
                shown.Add(panel);
                go.SetActive(false);
                return go;
            }
            TextPlate Plate(GameObject parent, string name)
            {
                // The text lives on a child named Text, while the resize target is the plate's own
                // RectTransform, so the plate's rectangle, not the text's, is what gets resized.
                var plate = Ui(parent, name).AddComponent<TextPlate>();
                Set(plate, "textMesh", Text(plate.gameObject, "Text"));
                Set(plate, "toResize", plate.GetComponent<RectTransform>());
                return plate;
            }
            UIHighlight Highlight(GameObject go)
            {
                // The highlight and its image share the object passed in; no child is made.
                var highlight = go.AddComponent<UIHighlight>();
                Set(highlight, "image", go.AddComponent<Image>());
                return highlight;
            }

            // the buildings pick screen: the embark bonuses on offer and picked, the points, the confirm button
            var pick = Panel(root, "BuildingsPickScreen");
            var pickScreen = pick.AddComponent<BuildingsPickScreen>();
            // The confirm button, both point counters and the tooltip trigger go under Content,
            // not directly on the panel.
            var content = Ui(pick, "Content");
            Set(pickScreen, "confirmButton", Ui(content, "ConfirmButton").AddComponent<ButtonAdv>());
            Set(pickScreen, "basePointsCounter", Text(content, "PointsLeft"));
            Set(pickScreen, "bonusPointsCounter", Text(content, "BonusPointsLeft"));
            Set(pickScreen, "basePointsTooltipTrigger", Trigger<TooltipTrigger>(content, "PointsTooltip"));
            // each list a template, hidden until a pick shows it: an effect's icon, cost and amount, a good's slot and cost
            var (offer, picked) = (Ui(content, "Offer"), Ui(content, "Picked"));
            // Each tuple gives the pick screen's field, the parent and the slot's name. The first
            // pass builds RewardOfferSlot under Offer for rewardOfferSlots, and the second builds
            // RewardPickedSlot under Picked for rewardPickedSlots.
            foreach (var (list, place, name) in new[] { ("rewardOfferSlots", offer, "RewardOfferSlot"), ("rewardPickedSlots", picked, "RewardPickedSlot") })
            {
                var slot = Ui(place, name).AddComponent<Rendania.View.Menu.Pick.RewardPickSlot>();
                Set(slot, "button", slot.gameObject.AddComponent<ButtonAdv>());
                Set(slot, "icon", Ui(slot.gameObject, "Icon").AddComponent<Image>());
                Set(slot, "costText", Text(Ui(slot.gameObject, "CostBadge"), "Text"));
                // The Counter object serves both as the textParent rect and as the parent of the
                // amount text, so the amount sits inside it.
                var counter = Ui(slot.gameObject, "Counter");
                Set(slot, "textParent", counter.GetComponent<RectTransform>());
                Set(slot, "amountText", Text(counter, "Text"));
                // The slot is hidden first, then handed over as the only element of its list.
                slot.gameObject.SetActive(false);
                Set(pickScreen, list, new List<Rendania.View.Menu.Pick.RewardPickSlot> { slot });
            }
            // Goods follow the same offer and picked pattern, but the good itself is drawn by a
            // GoodSlot nested inside each pick slot.
            foreach (var (list, place, name) in new[] { ("goodsOfferSlots", offer, "GoodOfferSlot"), ("goodsPickedSlots", picked, "GoodPickedSlot") })
            {
                var slot = Ui(place, name).AddComponent<GoodPickSlot>();
                Set(slot, "button", slot.gameObject.AddComponent<ButtonAdv>());
                Set(slot, "goodSlot", EmbarkGoodSlot(slot.gameObject));
                Set(slot, "costText", Text(Ui(slot.gameObject, "CostBadge"), "Text"));
                slot.gameObject.SetActive(false);
                Set(pickScreen, list, new List<GoodPickSlot> { slot });
            }

            // the field panel: the summary of the field and the caravans to pick from
            var fieldPanelObject = Panel(root, "WorldFieldPanel");
            var fieldPanel = fieldPanelObject.AddComponent<WorldFieldPanel>();
            // From here on, content means the field panel's Content; it no longer means the pick
            // screen's.
            content = Ui(fieldPanelObject, "Content");
            var summaryObject = Ui(content, "SummaryContent");
            var summary = summaryObject.AddComponent<SummaryPanel>();
            Set(summary, "townIcon", Ui(summaryObject, "TownIcon").AddComponent<Image>());
            // Each field name becomes an object name by uppercasing its first letter, so
            // "descText" gives "DescText" and "reputationPenaltyPoints" gives
            // "ReputationPenaltyPoints".
            foreach (var text in new[] { "descText", "sizeText", "diffText", "soilText", "townName", "expCounter", "reputationPoints", "reputationPenaltyPoints" })
                Set(summary, text, Text(summaryObject, char.ToUpper(text[0]) + text.Substring(1)));
            Set(summary, "diffIcon", Ui(summaryObject, "DiffIcon").AddComponent<Image>());
            // The seal icon is nested two levels down, at Seal/Icon.
            Set(summary, "sealIcon", Ui(Ui(summaryObject, "Seal"), "Icon").AddComponent<Image>());
            Set(summary, "sealTooltipTrigger", Trigger<SimpleTooltipRemoteTrigger>(summaryObject, "SealTooltip"));
            var fragments = Ui(summaryObject, "Fragments").AddComponent<SealFragmentsSlot>();
            Set(fragments, "counter", Text(fragments.gameObject, "Counter"));
            Set(summary, "fragmentsSlot", fragments);
            var negative = Ui(summaryObject, "NegativeModifierRewards").AddComponent<NegativeModifierRewardsSlot>();
            Set(negative, "counter", Text(negative.gameObject, "Counter"));
            Set(summary, "negativeModifierRewardsSlot", negative);
            Set(summary, "difficultyTooltipTrigger", Trigger<TooltipTrigger>(summaryObject, "DifficultyTooltip"));
            // The same naming rule applies here: "townTooltipTrigger" gives the object
            // "TownTooltipTrigger".
            foreach (var trigger in new[] { "townTooltipTrigger", "reputationTooltipTrigger", "reputationPenaltyTooltipTrigger" })
                Set(summary, trigger, Trigger<SimpleTooltipRemoteTrigger>(summaryObject, char.ToUpper(trigger[0]) + trigger.Substring(1)));
            foreach (var slots in new[] { "resourceSlots", "foodSlots" })
            {
                // Drops the last five characters, "Slots", and appends "Slot", so "resourceSlots"
                // gives "resourceSlot" and "foodSlots" gives "foodSlot", keeping the lowercase
                // first letter.
                var slot = Ui(summaryObject, slots.Substring(0, slots.Length - 5) + "Slot").AddComponent<WorldFieldResourceSlot>();
                Set(slot, "icon", Ui(slot.gameObject, "Icon").AddComponent<Image>());
                Set(summary, slots, new List<WorldFieldResourceSlot> { slot });
            }
            var currency = Ui(summaryObject, "MetaCurrencySlot").AddComponent<MetaCurrencySlot>();
            Set(currency, "icon", Ui(currency.gameObject, "Icon").AddComponent<Image>());
            // The currency's counter is a TextPlate, so it resizes with its text.
            Set(currency, "counter", Plate(currency.gameObject, "Counter"));
            Set(currency, "nameText", Text(currency.gameObject, "Name"));
            Set(currency, "rect", currency.GetComponent<RectTransform>());
            Set(summary, "metaCurrenciesSlots", new List<MetaCurrencySlot> { currency });
            Set(fieldPanel, "summary", summary);

            var caravansObject = Ui(content, "CaravansContent");
            var caravans = caravansObject.AddComponent<CaravanPickPanel>();
            var poll = Ui(caravansObject, "Poll");
            // The poll starts hidden, inside the already inactive screen.
            poll.SetActive(false);
            var pollPanel = poll.AddComponent<CaravanPollPanel>();
            Set(pollPanel, "startVoteButton", Ui(poll, "StartVoteButton").AddComponent<Button>());
            Set(pollPanel, "statusText", Text(poll, "Status"));
            Set(pollPanel, "progressBar", Ui(poll, "ProgressBar").AddComponent<Image>());
            Set(caravans, "pollPanel", pollPanel);
            // Each caravan slot carries its own race, good and effect templates, one of each.
            var caravan = Ui(caravansObject, "CaravanPickSlot").AddComponent<CaravanPickSlot>();
            Set(caravan, "button", caravan.gameObject.AddComponent<Button>());
            Set(caravan, "highlight", Highlight(caravan.gameObject));
            Set(caravan, "baseGoodsTooltipTrigger", Trigger<TooltipTrigger>(caravan.gameObject, "Base"));
            var race = Ui(caravan.gameObject, "RaceSlot").AddComponent<RaceSlot>();
            Set(race, "icon", Ui(race.gameObject, "Icon").AddComponent<Image>());
            Set(race, "counter", Text(Ui(race.gameObject, "Counter"), "Text"));
            Set(race, "trigger", race.gameObject.AddComponent<SimpleTooltipRemoteTrigger>());
            // The race's highlight sits on its own Highlight child, not on the race slot.
            Set(race, "highlight", Highlight(Ui(race.gameObject, "Highlight")));
            Set(caravan, "raceSlots", new List<RaceSlot> { race });
            Set(caravan, "goodsSlots", new List<GoodSlot> { EmbarkGoodSlot(caravan.gameObject) });
            Set(caravan, "effectsSlots", new List<EffectSlot> { EmbarkEffectSlot(caravan.gameObject, "CaravanEffectSlot") });
            Set(caravans, "slots", new List<CaravanPickSlot> { caravan });
            // A locked caravan slot gets only a button.
            var locked = Ui(caravansObject, "CaravanLockedSlot").AddComponent<CaravanLockedSlot>();
            Set(locked, "button", locked.gameObject.AddComponent<Button>());
            Set(caravans, "lockedSlots", new List<CaravanLockedSlot> { locked });
            Set(fieldPanel, "caravans", caravans);
            Set(fieldPanel, "magnitudeText", Text(content, "Magnitude"));
            var bars = new List<DurationBar>();
            // Two bars are built, drizzle first, then storm, and the field panel receives them in
            // that order.
            foreach (var name in new[] { "DrizzleBar", "StormBar" })
            {
                var bar = Ui(content, name).AddComponent<DurationBar>();
                Set(bar, "rect", bar.GetComponent<RectTransform>());
                Set(bar, "icon", Ui(bar.gameObject, "Icon").AddComponent<Image>());
                Set(bar, "bar", Ui(bar.gameObject, "Bar").AddComponent<Image>());
                bars.Add(bar);
            }
            Set(fieldPanel, "bars", bars);
            // The panel gets a DurationBarSettings built with its default constructor.
            Set(fieldPanel, "barSettings", new DurationBarSettings());
            var effect = Ui(content, "EffectSlot").AddComponent<EffectSlot>();
            Set(effect, "icon", Ui(effect.gameObject, "Icon").AddComponent<Image>());
            Set(effect, "frame", Ui(effect.gameObject, "Frame").AddComponent<Image>());
            Set(effect, "amountText", Plate(effect.gameObject, "Amount"));
            // Like the other templates in the field panel, the effect slot stays hidden until
            // filled.
            effect.gameObject.SetActive(false);
            Set(fieldPanel, "fieldEffects", new List<EffectSlot> { effect });
            // the cycle's effects, the cycle goals and the difficulty's seasonal effects, positive and negative
            var cycleEffect = Ui(content, "CycleEffectSlot").AddComponent<CycleEffectSlot>();
            Set(cycleEffect, "icon", Ui(cycleEffect.gameObject, "Icon").AddComponent<Image>());
            Set(cycleEffect, "amountText", Plate(cycleEffect.gameObject, "Counter"));
            cycleEffect.gameObject.SetActive(false);
            Set(fieldPanel, "cycleEffects", new List<CycleEffectSlot> { cycleEffect });
            var goal = Ui(content, "GoalSlot").AddComponent<StaticGoalSlot>();
            Set(goal, "icon", Ui(goal.gameObject, "Icon").AddComponent<Image>());
            Set(goal, "trigger", goal.gameObject.AddComponent<TooltipTrigger>());
            goal.gameObject.SetActive(false);
            Set(fieldPanel, "goalsSlots", new List<StaticGoalSlot> { goal });
            // The season slot comes from the shared SeasonEffectSlot builder, which hides it as
            // well.
            Set(fieldPanel, "seasonsSlots", new List<LockedSeasonEffectSlot> { SeasonEffectSlot(content) });

            // the lower panel: the difficulty picker and the town's name
            var lower = Panel(root, "LowerPanel");
            var difficulty = Ui(lower, "Difficulty");
            var picker = difficulty.AddComponent<EmbarkDifficultyPicker>();
            Set(picker, "dropdown", Ui(difficulty, "Dropdown").AddComponent<TMP_Dropdown>());
            Set(picker, "modifierText", Text(difficulty, "ModifierText"));
            Set(picker, "tooltipTrigger", Trigger<TooltipTrigger>(difficulty, "TooltipTrigger"));
            Set(screen, "difficultyPicker", picker);
            Set(screen, "cityNameInput", Ui(lower, "NameInputField").AddComponent<TMP_InputField>());

            // Built through Panel, the biome panel gets the same animation setup and starts
            // hidden. It is then taken out of shown, so the screen gets it only as biomePanel and
            // not in toShow.
            var biomePanel = Panel(root, "BiomePanel").GetComponent<AnimatedPanel>();
            shown.Remove(biomePanel);
            Set(screen, "biomName", Text(Ui(biomePanel.gameObject, "BiomName"), "Text"));
            // Being a Panel, the cancel button is animated and appears in toShow.
            var cancel = Panel(root, "CancelButton");
            var cancelButton = cancel.AddComponent<Button>();
            // The BackableButton on the same object points at the same Button that the screen
            // receives as cancelButton.
            Set(cancel.AddComponent<BackableButton>(), "button", cancelButton);
            Set(screen, "cancelButton", cancelButton);
            // The early end marker sits inside the cancel button, with its own Content child.
            var marker = Ui(cancel, "EarlyEndMarker").AddComponent<EmbarkEarlyCycleEndMarker>();
            Set(marker, "content", Ui(marker.gameObject, "Content"));
            Set(screen, "earlyEndMarker", marker);
            // The blend hangs directly off the root rather than being a Panel, so it is not in
            // toShow, and it starts hidden.
            var blend = Ui(root, "Blend");
            Set(screen, "blend", blend.AddComponent<Image>());
            blend.SetActive(false);

            Set(screen, "pickScreen", pickScreen);
            Set(screen, "fieldPanel", fieldPanel);
            Set(screen, "biomePanel", biomePanel);
            // The array holds four panels in creation order: the pick screen, the field panel, the
            // lower panel and the cancel button.
            Set(screen, "toShow", shown.ToArray());
            root.SetActive(true);
        }

        // an effect with its icon, frame and amount, as the embark views list a bonus, hidden until one is shown
        static EffectSlot EmbarkEffectSlot(GameObject parent, string name)
        {
            // Repeats the local Ui steps with Child, because EmbarkViews' local functions are out
            // of scope in this static method.
            var go = Child(parent, name);
            go.AddComponent<RectTransform>();
            var slot = go.AddComponent<EffectSlot>();
            Set(slot, "icon", Child(go, "Icon").AddComponent<Image>());
            Set(slot, "frame", Child(go, "Frame").AddComponent<Image>());
            Set(slot, "amountText", Plate(go, "Amount"));
            // The slot starts hidden until one is shown; the caravan slot lists it as its only
            // effect template.
            go.SetActive(false);
            return slot;
        }

        // a good with its amount, as the embark views list a caravan's goods
        static GoodSlot EmbarkGoodSlot(GameObject parent)
        {
            var go = Child(parent, "GoodSlot");
            var slot = go.AddComponent<GoodSlot>();
            // The RectTransform is created here and handed over as the slot's rect in one step.
            Set(slot, "rect", go.AddComponent<RectTransform>());
            Set(slot, "icon", Child(go, "Icon").AddComponent<Image>());
            // The counter text is two levels down, at GoodSlot/Counter/Text.
            Set(slot, "counter", Child(Child(go, "Counter"), "Text").AddComponent<TextMeshProUGUI>());
            go.SetActive(false);
            return slot;
        }

        // a seasonal effect to come, shown only as positive or negative, as the embark views list the difficulty's
        static LockedSeasonEffectSlot SeasonEffectSlot(GameObject parent)
        {
            // The object is always named SeasonEffectSlot, whatever parent it goes under.
            var go = Child(parent, "SeasonEffectSlot");
            go.AddComponent<RectTransform>();
            var slot = go.AddComponent<LockedSeasonEffectSlot>();
            Set(slot, "frame", Child(go, "Frame").AddComponent<Image>());
            Set(slot, "icon", Child(go, "Icon").AddComponent<Image>());
            // The positive and negative backgrounds are given as whole GameObjects, not images.
            Set(slot, "positiveBG", Child(go, "PositiveBG"));
            Set(slot, "negativeBG", Child(go, "NegativeBG"));
            go.SetActive(false);
            return slot;
        }
    }
}
