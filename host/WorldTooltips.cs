// The start (host/): the world map's tooltips (scene 3): the register under the world HUD that holds the shared views
// and the world map's own, each with the parts that its Show reads, and the controller that shows the tooltip of the
// field under the pointer.
using System.Collections.Generic;
using Rendania.Controller;
using Rendania.View;
using Rendania.View.HUD;
using Rendania.View.HUD.SeasonConditions;
using Rendania.WorldMap.UI;
using Rendania.WorldMap.UI.CustomGames;
using Rendania.WorldMap.UI.Perks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Host
{
    public static partial class Program
    {
        static void WorldTooltips(GameObject hud)
        {
            var register = Ui<TooltipsRegister>(hud, "Tooltips").gameObject;

            // the field under the pointer: the controller picks the field's tooltip by its state, shown at its anchor
            var fields = Ui<WorldMapTooltipsController>(hud, "WorldMapTooltips");
            Set(fields, "anchor", Ui<RectTransform>(fields.gameObject, "TooltipsAnchor"));
            Set(fields, "settings", WorldTipShownAtOnce(fields.gameObject));
            // a field to embark from: its biome, the least difficulty, its effects, and a win's fragments and currencies
            var field = WorldTip<WorldFieldTooltip>(register, "nameText", "descText");
            var fragments = Ui<SealFragmentsSlot>(field.gameObject, "Fragments");
            Set(fragments, "counter", Text(fragments.gameObject, "Counter"));
            Set(field, "fragmentsSlot", fragments);
            var modifierRewards = Ui<Rendania.WorldMap.UI.FieldPanel.NegativeModifierRewardsSlot>(field.gameObject, "ModifierRewards");
            Set(modifierRewards, "counter", Text(modifierRewards.gameObject, "Counter"));
            Set(field, "negativeModifierRewardsSlot", modifierRewards);
            Set(field, "fieldEffects", new List<EffectSlot> { EmbarkEffectSlot(field.gameObject, "EffectSlot") });
            var currency = CurrencySlot(field.gameObject);
            currency.gameObject.SetActive(false);
            Set(field, "metaCurrenciesSlots", new List<MetaCurrencySlot> { currency });
            // a field out of reach, beyond the sealed biome's fragments, or hiding an event or a modifier: a header, a text
            WorldTip<WorldFieldTextTooltip>(register, "headerText", "descText");
            // a town or the capital: its name, its biome and, while trade routes are on, the goods that it wants
            var city = WorldTip<WorldFieldCityTooltip>(register, "nameText", "labelText");
            Set(city, "icon", Ui<Image>(city.gameObject, "Icon"));
            var grid = Ui<Rendania.View.GridLayout>(city.gameObject, "WantedGoods");
            Set(city, "gridLayout", grid);
            var wanted = Ui<WantedGoodSlot>(grid.gameObject, "WantedGoodSlot");
            Set(wanted, "icon", Ui<Image>(wanted.gameObject, "Icon"));
            wanted.gameObject.SetActive(false);
            Set(city, "wantedGoods", new List<WantedGoodSlot> { wanted });
            Set(city, "tradeRoutesElements", new[] { Ui<RectTransform>(city.gameObject, "TradeRoutesHeader").gameObject });
            // a seal: its requirements, rewards, bonus years and whether it was won; an ironman seal's requirements
            var seal = WorldTip<WorldFieldSealTooltip>(register, "nameText", "descText", "diffText", "fragmentsText", "rewardsText", "cycleText");
            Set(seal, "completedMarker", Ui<RectTransform>(seal.gameObject, "CompletedMarker").gameObject);
            WorldTip<WorldFieldIronmanSealTooltip>(register, "nameText", "diffText", "fragmentsText");
            // a modifier: its effect's name, label, description and slot
            var modifier = WorldTip<WorldFieldModifierTooltip>(register, "nameText", "labelText", "descText");
            Set(modifier, "effect", EmbarkEffectSlot(modifier.gameObject, "Effect"));

            // the capital's structure on the map (its level) and an upgrade (its level and rewards, a row each)
            var structure = WorldTip<CapitalStructureTooltip>(register, "nameText", "levelText", "descText");
            Set(structure, "icon", Ui<Image>(structure.gameObject, "Icon"));
            var upgrade = WorldTip<CapitalUpgradeTooltip>(register, "nameText", "labelText");
            Set(upgrade, "icon", Ui<Image>(upgrade.gameObject, "Icon"));
            var resizer = upgrade.gameObject.AddComponent<SimpleVerticalResizer>();
            Set(resizer, "targetRect", upgrade.GetComponent<RectTransform>());
            Set(upgrade, "resizer", resizer);
            var reward = Ui<CapitalUpgradeTooltipSlot>(upgrade.gameObject, "RewardSlot");
            Set(reward, "icon", Ui<Image>(reward.gameObject, "Icon"));
            Set(reward, "frame", Ui<Image>(reward.gameObject, "Frame"));
            Set(reward, "nameText", Text(reward.gameObject, "Name"));
            reward.gameObject.SetActive(false);
            Set(upgrade, "slots", new List<CapitalUpgradeTooltipSlot> { reward });
            // a cycle perk: its name, description, label, icon in its colour's frame, and the won games left
            var perk = WorldTip<CyclePerkTooltip>(register, "nameText", "descText", "labelText");
            Set(perk, "icon", Ui<Image>(perk.gameObject, "Icon"));
            Set(perk, "frame", Ui<Image>(perk.gameObject, "Frame"));
            var footnote = Ui<RectTransform>(perk.gameObject, "Footnote").gameObject;
            Set(perk, "footnoteParent", footnote);
            Set(perk, "footnoteText", Text(footnote, "Text"));

            // the custom game's seasonal effects: a simple one and a conditional one (its villagers' effect), as the
            // model tells them (icon and frame, the season's icon, name, label, season, hostility and description)
            var simple = WorldTip<StaticSeasonSimpleEffectTooltip>(register, "nameText", "labelText", "seasonText", "hostilityText", "descText");
            Set(simple, "footnoteParent", Ui<RectTransform>(simple.gameObject, "Footnote").gameObject);
            var conditional = WorldTip<StaticSeasonConditionalEffectTooltip>(register, "nameText", "labelText", "seasonText", "hostilityText", "descText", "statusText");
            foreach (var tip in new Tooltip[] { simple, conditional })
                foreach (var image in new[] { "icon", "frame", "seasonIcon" })
                    Set(tip, image, Ui<Image>(tip.gameObject, char.ToUpper(image[0]) + image.Substring(1)));
            var villagers = Ui<NeedPerkSlot>(conditional.gameObject, "Effect");
            Set(villagers, "icon", Ui<Image>(villagers.gameObject, "Icon"));
            foreach (var text in new[] { "nameText", "descText", "affectedText" })
                Set(villagers, text, Text(villagers.gameObject, char.ToUpper(text[0]) + text.Substring(1)));
            Set(conditional, "perkSlot", villagers);
        }

        // the storage's good, opened by a grid slot's right click: its name, description, value, icon, the toggles that
        // track it and limit it, the limit's field and the buttons that close it
        static void StorageGoodTooltip(GameObject register)
        {
            var good = WorldTip<SimpleStorageGoodSlotTooltip>(register, "nameText", "descText", "labelText");
            Set(good, "icon", Ui<Image>(good.gameObject, "Icon"));
            Set(good, "cancelButton", Ui<Button>(good.gameObject, "Cancel"));
            Set(good, "backgroundButton", Ui<Button>(good.gameObject, "BG"));
            var input = Ui<TMP_InputField>(good.gameObject, "InputField");
            input.textComponent = Text(input.gameObject, "Text");
            Set(good, "inputField", input);
            foreach (var name in new[] { "trackedToggle", "limitToggle" })
            {
                var toggle = Ui<ToggleButton>(good.gameObject, char.ToUpper(name[0]) + name.Substring(1));
                Set(toggle, "button", toggle.gameObject.AddComponent<Button>());
                Set(toggle, "checkmark", Child(toggle.gameObject, "Checkmark"));
                Set(good, name, toggle);
            }
        }

        // a tooltip named after its class under the register, hidden until shown and then shown at once (no scale tween),
        // with its texts, each a child named after its field
        static T WorldTip<T>(GameObject register, params string[] texts) where T : Component
        {
            var tip = Ui<T>(register, typeof(T).Name);
            Set(tip, "rect", tip.GetComponent<RectTransform>());
            Set(tip, "settingsOverride", WorldTipShownAtOnce(tip.gameObject));
            foreach (var text in texts)
                Set(tip, text, Text(tip.gameObject, char.ToUpper(text[0]) + text.Substring(1)));
            tip.gameObject.SetActive(false);
            return tip;
        }

        static TooltipSettingsOverride WorldTipShownAtOnce(GameObject go)
        {
            var settings = go.AddComponent<TooltipSettingsOverride>();
            settings.settings = new TooltipSettings { noAnimation = true };
            return settings;
        }
    }
}
