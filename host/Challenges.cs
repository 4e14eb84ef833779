// The start (host/): the daily challenge and custom game objects of scene 3, the world map (the custom game with its
// layouts and seasonal effects popups).
using System.Collections.Generic;
using Rendania.View;
using Rendania.View.HUD;
using Rendania.View.UI;
using Rendania.WorldMap.UI;
using Rendania.WorldMap.UI.CustomGames;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Host
{
    public static partial class Program
    {
        // ---- scene 3: the daily challenge and custom game buttons and their popups ----
        static void ChallengeViews(GameObject hud)
        {
            // The daily challenge's menu button gets a SimpleTooltipRemoteTrigger on its own
            // object, set into its tooltipTrigger field; the custom game button below is built the
            // same way.
            var dailyButton = MenuButton<DailyChallengePopupButton>(hud);
            Set(dailyButton, "tooltipTrigger", dailyButton.gameObject.AddComponent<SimpleTooltipRemoteTrigger>());
            // Popup hands back the popup and, through content, the object that its buttons, texts
            // and slots are placed under; every Child call up to the custom game button uses this
            // daily content.
            var daily = Popup<DailyChallengePopup>(hud, out var content);
            Set(daily, "embarkButton", Child(content, "DailyEmbarkButton").AddComponent<Button>());
            Set(daily, "closeButton", Child(content, "DailyCloseButton").AddComponent<Button>());
            Set(daily, "biomeText", Child(content, "Biome").AddComponent<TextMeshProUGUI>());
            Set(daily, "expCounter", Child(content, "ExpCounter").AddComponent<TextMeshProUGUI>());
            Set(daily, "magnitudeText", Child(content, "Magnitude").AddComponent<TextMeshProUGUI>());
            Set(daily, "timeLeft", Child(content, "TimeCounter").AddComponent<TextMeshProUGUI>());
            Set(daily, "completedMarker", Child(content, "CompletedMarker"));
            // Picker joins the name and "Dropdown", so this picker's dropdown is the child
            // DailyDifficultyDropdown of DailyDifficulty.
            Set(daily, "difficultyPicker", Picker<DailyDifficultyPicker>(content, "DailyDifficulty"));
            // Each slot list of the daily popup gets exactly one slot, built here or by the slot
            // helpers, with its own child objects.
            var race = Child(content, "RaceSlot").AddComponent<DailyPopupRaceSlot>();
            Set(race, "icon", race.gameObject.AddComponent<Image>());
            Set(daily, "racesSlots", new List<DailyPopupRaceSlot> { race });
            Set(daily, "seasonsSlots", new List<LockedSeasonEffectSlot> { SeasonEffectSlot(content) });
            Set(daily, "embarkGoodsSlots", new List<GoodSlot> { EmbarkGoodSlot(content) });
            // The bonuses and the modifiers both come from EmbarkEffectSlot, but under different
            // names, so the two lists hold two separate objects.
            Set(daily, "embarkBonusesSlots", new List<EffectSlot> { EmbarkEffectSlot(content, "EmbarkBonusSlot") });
            Set(daily, "modifiersSlots", new List<EffectSlot> { EmbarkEffectSlot(content, "ModifierEffectSlot") });
            Set(daily, "metaCurrenciesSlots", new List<MetaCurrencySlot> { CurrencySlot(content) });

            var customButton = MenuButton<CustomGamePopupButton>(hud);
            Set(customButton, "tooltipTrigger", customButton.gameObject.AddComponent<SimpleTooltipRemoteTrigger>());
            // content is reused through out: from here on it names the custom game popup's
            // content, and every later Child(content, ...) lands there, not in the daily popup.
            var custom = Popup<CustomGamePopup>(hud, out content);
            Set(custom, "embarkButton", Child(content, "CustomEmbarkButton").AddComponent<Button>());
            Set(custom, "closeButton", Child(content, "CustomCloseButton").AddComponent<Button>());
            Set(custom, "saveButton", Child(content, "CustomSaveButton").AddComponent<Button>());
            Set(custom, "loadButton", Child(content, "CustomLoadButton").AddComponent<Button>());
            Set(custom, "difficultyPicker", Picker<CustomGameDifficultyPicker>(content, "CustomDifficulty"));

            // The modifiers panel holds a search bar (its query field and clear button), one
            // category slot with active and inactive markers, and one modifier slot; the panel and
            // search bar are then set into their owners' fields.
            var modifiers = Child(content, "ModifiersPanel").AddComponent<CustomGameModifiersPanel>();
            var search = Child(modifiers.gameObject, "ModifiersSearch").AddComponent<ModifiersSearchBar>();
            Set(search, "inputField", Child(search.gameObject, "ModifiersQuery").AddComponent<TMP_InputField>());
            Set(search, "clearButton", Child(search.gameObject, "ModifiersClear").AddComponent<Button>());
            var category = Child(modifiers.gameObject, "Category").AddComponent<ModifiersCategorySlot>();
            Set(category, "button", category.gameObject.AddComponent<Button>());
            Set(category, "activeMarker", Child(category.gameObject, "Active"));
            Set(category, "inactiveMarker", Child(category.gameObject, "Inactive"));
            Set(category, "label", Child(category.gameObject, "Label").AddComponent<TextMeshProUGUI>());
            Set(modifiers, "searchBar", search);
            Set(modifiers, "categorySlots", new List<ModifiersCategorySlot> { category });
            var modifier = Child(modifiers.gameObject, "ModifierSlot").AddComponent<ModifierSlot>();
            Set(modifier, "trigger", modifier.gameObject.AddComponent<TooltipTrigger>());
            Set(modifier, "toggle", Toggle(modifier.gameObject, "ModifierToggle"));
            Set(modifier, "icon", Child(modifier.gameObject, "Icon").AddComponent<Image>());
            Set(modifier, "frame", Child(modifier.gameObject, "Frame").AddComponent<Image>());
            Set(modifier, "label", Child(modifier.gameObject, "Label").AddComponent<TextMeshProUGUI>());
            Set(modifiers, "slots", new List<ModifierSlot> { modifier });
            Set(custom, "modifiersPanel", modifiers);

            // Each of these fields gets a FloatOptionsSliderPanel from Options, which gives it a
            // slider, a label and one marker.
            var reputation = Child(content, "Reputation").AddComponent<CustomGameReputationPanel>();
            Set(reputation, "reputation", Options(reputation.gameObject, "ReputationToWin"));
            Set(reputation, "penalty", Options(reputation.gameObject, "ReputationPenalty"));
            Set(reputation, "penaltyRate", Options(reputation.gameObject, "ReputationPenaltyRate"));
            Set(custom, "reputationPanel", reputation);
            var seasons = Child(content, "Seasons").AddComponent<CustomGameSeasonsDurationPanel>();
            Set(seasons, "drizzle", Options(seasons.gameObject, "Drizzle"));
            Set(seasons, "clearance", Options(seasons.gameObject, "Clearance"));
            Set(seasons, "storm", Options(seasons.gameObject, "Storm"));
            Set(custom, "seasonsPanel", seasons);

            var seed = Child(content, "Seed").AddComponent<CustomGameSeedPanel>();
            Set(seed, "input", Child(seed.gameObject, "SeedInput").AddComponent<TMP_InputField>());
            Set(seed, "button", Child(seed.gameObject, "RandomSeedButton").AddComponent<Button>());
            Set(custom, "seedPanel", seed);
            var biome = Child(content, "Biome").AddComponent<CustomGameBiomePanel>();
            Set(biome, "dropdown", Child(biome.gameObject, "BiomeDropdown").AddComponent<TMP_Dropdown>());
            Set(custom, "biomePanel", biome);

            var races = Child(content, "Races").AddComponent<CustomGameRacesPanel>();
            var raceSlot = Child(races.gameObject, "CustomRaceSlot").AddComponent<CustomGameRaceSlot>();
            Set(raceSlot, "toggle", Toggle(raceSlot.gameObject, "RaceToggle"));
            Set(raceSlot, "tooltipTrigger", raceSlot.gameObject.AddComponent<TooltipTrigger>());
            Set(raceSlot, "icon", Child(raceSlot.gameObject, "Icon").AddComponent<Image>());
            Set(races, "slots", new List<CustomGameRaceSlot> { raceSlot });
            Set(custom, "racesPanel", races);

            var effects = Child(content, "SeasonalEffects").AddComponent<CustomGameSeasonalEffectsPanel>();
            // The randomButton field gets a ToggleButton from Toggle (a Button plus a Checkmark
            // child), not a plain Button like pickButton beside it.
            Set(effects, "randomButton", Toggle(effects.gameObject, "RandomEffectsToggle"));
            Set(effects, "pickButton", Child(effects.gameObject, "PickEffectsButton").AddComponent<Button>());
            Set(effects, "positiveSlider", Child(effects.gameObject, "PositiveSlider").AddComponent<Slider>());
            Set(effects, "negativeSlider", Child(effects.gameObject, "NegativeSlider").AddComponent<Slider>());
            Set(effects, "lowerText", Child(effects.gameObject, "Label").AddComponent<TextMeshProUGUI>());
            Set(effects, "randomContent", Child(effects.gameObject, "Random"));
            Set(effects, "manualContent", Child(effects.gameObject, "Manual"));
            // The single picked-effect slot wraps a StaticSeasonalEffectsSlot and starts inactive
            // before it goes into the panel's slot list.
            var picked = Child(effects.gameObject, "CustomSeasonalEffectSlot").AddComponent<CustomGameSeasonalEffectsSlot>();
            Set(picked, "button", picked.gameObject.AddComponent<Button>());
            Set(picked, "slot", SeasonalEffectSlot(picked.gameObject));
            picked.gameObject.SetActive(false);
            Set(effects, "slots", new List<CustomGameSeasonalEffectsSlot> { picked });
            Set(custom, "seasonalEffectsPanel", effects);

            // the seasonal effects to pick from: the search bar, the picks counter, a slot each (its name and effect)
            var pick = Popup<SeasonalEffectsPickPopup>(hud, out var pickContent);
            Set(pick, "hideButton", Child(pickContent, "SeasonalEffectsHideButton").AddComponent<Button>());
            Set(pick, "confirmButton", Child(pickContent, "SeasonalEffectsConfirm").AddComponent<Button>());
            var effectsSearch = Child(pickContent, "SearchBar").AddComponent<SeasonalEffectsSearchBar>();
            Set(effectsSearch, "inputField", Child(effectsSearch.gameObject, "SeasonalEffectsQuery").AddComponent<TMP_InputField>());
            Set(effectsSearch, "clearButton", Child(effectsSearch.gameObject, "SeasonalEffectsClear").AddComponent<Button>());
            Set(pick, "searchBar", effectsSearch);
            Set(pick, "picksText", Child(pickContent, "PicksText").AddComponent<TextMeshProUGUI>());
            // Both Rendania.View and UnityEngine are imported and UnityEngine has its own
            // GridLayout type, so the full name is needed to pick this project's layout.
            Set(pick, "layout", Child(pickContent, "Slots").AddComponent<Rendania.View.GridLayout>());
            var option = Child(pickContent, "SeasonalEffectPickSlot");
            // The RectTransform goes on before the slot and Button components, so they are added
            // to an object that already has one; the embark goods and effects slots below follow
            // the same order.
            option.AddComponent<RectTransform>();
            var optionSlot = option.AddComponent<SeasonalEffectsPickSlot>();
            Set(optionSlot, "nameText", Child(option, "Name").AddComponent<TextMeshProUGUI>());
            Set(optionSlot, "button", option.AddComponent<Button>());
            // The highlight is its own child with an Image set into its image field, and is handed
            // to the slot; the embark effect slot below builds its highlight the same way.
            var optionHighlight = Child(option, "Highlight").AddComponent<UIHighlight>();
            Set(optionHighlight, "image", optionHighlight.gameObject.AddComponent<Image>());
            Set(optionSlot, "highlight", optionHighlight);
            // SeasonalEffectSlot always names its child "SeasonalEffect"; this one sits under the
            // pick option, the one in the panel under the picked slot, so the two don't clash.
            Set(optionSlot, "slot", SeasonalEffectSlot(option));
            // Like the picked slot, the one pick option starts inactive before it becomes the
            // popup's only slot.
            option.SetActive(false);
            Set(pick, "slots", new List<SeasonalEffectsPickSlot> { optionSlot });
            Set(custom, "seasonalEffectsPickPopup", pick);

            // the saved layouts, a slot each: its name, date and the button that saves or loads it
            var layouts = Popup<CustomGameLayoutsPopup>(hud, out var layoutsContent);
            Set(layouts, "closeButton", Child(layoutsContent, "LayoutsCloseButton").AddComponent<Button>());
            Set(layouts, "header", Child(layoutsContent, "Header").AddComponent<TextMeshProUGUI>());
            var layout = Child(layoutsContent, "CustomLayoutSlot").AddComponent<CustomGameLayoutSlot>();
            // The slot's button and its label are on LayoutButton and its Text child, while the
            // date and the name input sit directly under the slot.
            var layoutButton = Child(layout.gameObject, "LayoutButton");
            Set(layout, "button", layoutButton.AddComponent<Button>());
            Set(layout, "buttonText", Child(layoutButton, "Text").AddComponent<TextMeshProUGUI>());
            Set(layout, "dateText", Child(layout.gameObject, "Date").AddComponent<TextMeshProUGUI>());
            var layoutName = Child(layout.gameObject, "LayoutName");
            // The name input lives on LayoutName, and its placeholder text is a child of that same
            // object.
            Set(layout, "nameInput", layoutName.AddComponent<TMP_InputField>());
            Set(layout, "inputPlaceholder", Child(layoutName, "Placeholder").AddComponent<TextMeshProUGUI>());
            Set(layouts, "slots", new List<CustomGameLayoutSlot> { layout });
            Set(custom, "layoutsPopup", layouts);

            // The blight panel's object gets a RectTransform before the panel component, as the
            // effect slots above do.
            var blight = Child(content, "Blight");
            blight.AddComponent<RectTransform>();
            var blightPanel = blight.AddComponent<CustomGameBlightPanel>();
            Set(blightPanel, "toggle", Toggle(blight, "BlightToggle"));
            Set(blightPanel, "slidersContent", Child(blight, "Sliders"));
            Set(blightPanel, "footprint", Options(blight, "Footprint"));
            Set(blightPanel, "corruption", Options(blight, "Corruption"));
            // parentLayout is a VerticalLayoutGroup put on the custom popup's content itself, the
            // object that holds the blight panel and all the other panels.
            Set(blightPanel, "parentLayout", content.AddComponent<VerticalLayoutGroup>());
            Set(custom, "blightPanel", blightPanel);

            var towns = Child(content, "TradeTowns").AddComponent<CustomGameTradeTownsPanel>();
            // The resizer sits on the trade towns panel's own object, and its targetRect is the
            // RectTransform added to that same object.
            var resizer = towns.gameObject.AddComponent<SimpleVerticalResizer>();
            Set(resizer, "targetRect", towns.gameObject.AddComponent<RectTransform>());
            var town = Child(towns.gameObject, "TradeTownSlot").AddComponent<CustomGameTradeTownSlot>();
            Set(town, "toggle", Toggle(town.gameObject, "TradeTownToggle"));
            Set(town, "icon", Child(town.gameObject, "Icon").AddComponent<Image>());
            Set(town, "label", Child(town.gameObject, "Label").AddComponent<TextMeshProUGUI>());
            Set(town, "trigger", town.gameObject.AddComponent<TooltipTrigger>());
            Set(towns, "resizer", resizer);
            Set(towns, "slots", new List<CustomGameTradeTownSlot> { town });
            Set(custom, "tradeTownsPanel", towns);

            // The embark goods panel's grid layout is on the panel object, and its one slot has an
            // amount field, plus and minus buttons, an icon and a tooltip trigger.
            var goods = Child(content, "EmbarkGoods").AddComponent<CustomGameEmbarkGoodsPanel>();
            Set(goods, "layout", goods.gameObject.AddComponent<Rendania.View.GridLayout>());
            var goodObject = Child(goods.gameObject, "CustomEmbarkGoodSlot");
            goodObject.AddComponent<RectTransform>();
            var good = goodObject.AddComponent<CustomGameEmbarkGoodSlot>();
            Set(good, "input", Child(goodObject, "EmbarkGoodAmount").AddComponent<TMP_InputField>());
            Set(good, "plusButton", Child(goodObject, "EmbarkGoodPlusButton").AddComponent<Button>());
            Set(good, "minusButton", Child(goodObject, "EmbarkGoodMinusButton").AddComponent<Button>());
            Set(good, "tooltipTrigger", goodObject.AddComponent<TooltipTrigger>());
            Set(good, "icon", Child(goodObject, "Icon").AddComponent<Image>());
            // The goods slot starts inactive, as does the bonus slot below.
            goodObject.SetActive(false);
            Set(goods, "slots", new List<CustomGameEmbarkGoodSlot> { good });
            Set(custom, "goodsPanel", goods);
            var bonuses = Child(content, "EmbarkEffects").AddComponent<CustomGameEmbarkEffectsPanel>();
            Set(bonuses, "layout", bonuses.gameObject.AddComponent<Rendania.View.GridLayout>());
            var bonusObject = Child(bonuses.gameObject, "CustomEmbarkEffectSlot");
            bonusObject.AddComponent<RectTransform>();
            var bonus = bonusObject.AddComponent<CustomGameEmbarkEffectSlot>();
            Set(bonus, "button", bonus.gameObject.AddComponent<Button>());
            // The embark effect is built under the bonus object under the name "Effect", so it is
            // a child of the slot that wraps it.
            Set(bonus, "slot", EmbarkEffectSlot(bonus.gameObject, "Effect"));
            var highlight = Child(bonus.gameObject, "Highlight").AddComponent<UIHighlight>();
            Set(highlight, "image", highlight.gameObject.AddComponent<Image>());
            Set(bonus, "highlight", highlight);
            bonus.gameObject.SetActive(false);
            Set(bonuses, "slots", new List<CustomGameEmbarkEffectSlot> { bonus });
            Set(custom, "effectsPanel", bonuses);
        }

        // a seasonal effect's icon and frame, with its tooltip trigger
        static StaticSeasonalEffectsSlot SeasonalEffectSlot(GameObject parent)
        {
            // A parent gets one child named SeasonalEffect, with Icon and Frame images, a
            // TooltipTrigger and a TooltipSettingsOverride on the slot's own object.
            var slot = Child(parent, "SeasonalEffect").AddComponent<StaticSeasonalEffectsSlot>();
            Set(slot, "icon", Child(slot.gameObject, "Icon").AddComponent<Image>());
            Set(slot, "frame", Child(slot.gameObject, "Frame").AddComponent<Image>());
            Set(slot, "tooltipTrigger", slot.gameObject.AddComponent<TooltipTrigger>());
            Set(slot, "tooltipSettings", slot.gameObject.AddComponent<TooltipSettingsOverride>());
            return slot;
        }

        // a slider over a config's options, with its label and the marker that each option gets
        static FloatOptionsSliderPanel Options(GameObject parent, string name)
        {
            // For example, Options(seasons, "Storm") builds Storm with Slider and Label children,
            // and a Marker under Slider as the only entry of slots.
            var panel = Child(parent, name).AddComponent<FloatOptionsSliderPanel>();
            var slider = Child(panel.gameObject, "Slider");
            Set(panel, "slider", slider.AddComponent<Slider>());
            // The Slider component is added first, and the RectTransform after it.
            slider.AddComponent<RectTransform>();
            Set(panel, "label", Child(panel.gameObject, "Label").AddComponent<TextMeshProUGUI>());
            Set(panel, "slots", new List<RectTransform> { Child(slider, "Marker").AddComponent<RectTransform>() });
            return panel;
        }

        /// <summary>
        /// A ToggleButton on the named child, with a Button on the same object and a Checkmark
        /// child, returned for the caller to set into its own field.
        /// </summary>
        static ToggleButton Toggle(GameObject parent, string name)
        {
            var toggle = Child(parent, name).AddComponent<ToggleButton>();
            Set(toggle, "button", toggle.gameObject.AddComponent<Button>());
            Set(toggle, "checkmark", Child(toggle.gameObject, "Checkmark"));
            return toggle;
        }

        // a difficulty picker: its dropdown, the modifier text and the tooltip trigger
        static T Picker<T>(GameObject parent, string name) where T : DifficultyPicker
        {
            // The name is used twice: once for the picker's object and once, with "Dropdown"
            // joined on, for its dropdown child; "CustomDifficulty" gives
            // CustomDifficultyDropdown.
            var go = Child(parent, name);
            // The type parameter lets the daily and custom game pickers each add their own
            // DifficultyPicker type while sharing the same child layout.
            var picker = go.AddComponent<T>();
            Set(picker, "dropdown", Child(go, name + "Dropdown").AddComponent<TMP_Dropdown>());
            Set(picker, "modifierText", Child(go, "ModifierText").AddComponent<TextMeshProUGUI>());
            // The tooltip trigger goes on the picker's own object, not on the dropdown or the
            // modifier text.
            Set(picker, "tooltipTrigger", go.AddComponent<TooltipTrigger>());
            return picker;
        }
    }
}
