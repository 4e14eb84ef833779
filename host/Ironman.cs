// The start (host/): the ironman objects of scene 3 (world map) and scene 5, the ironman end cutscene.
using Rendania.Intro;
using Rendania.View.HUD;
using Rendania.View.Popups;
using Rendania.Voting;
using Rendania.WorldMap;
using Rendania.WorldMap.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

namespace Rendania.Host
{
    public static partial class Program
    {
        // ---- scene 3: the contract, the upgrades with the preview that buys a pick, the calendar that forfeits, the result and the citadel ----
        static void IronmanViews(GameObject hud, GameObject map)
        {
            // The same content variable is reassigned by each Popup call, so the children after
            // each call go under that popup's content.
            var contract = Popup<IronmanContractPopup>(hud, out var content);
            Set(contract, "acceptButton", Child(content, "AcceptContractButton").AddComponent<Button>());
            Set(contract, "declineButton", Child(content, "DeclineContractButton").AddComponent<Button>());
            Set(contract, "acceptedMarker", Child(content, "AcceptedMarker").AddComponent<Animator>());

            var upgrades = Popup<IronmanUpgradePopup>(hud, out content);
            Set(upgrades, "closeButton", Child(content, "CloseUpgradesButton").AddComponent<Button>());
            Set(upgrades, "picksHeader", Child(content, "PicksHeader").AddComponent<TextMeshProUGUI>());
            Set(upgrades, "maxContent", Child(content, "MaxText"));
            // List is written with its full namespace in this file.
            Set(upgrades, "pickSlots", new System.Collections.Generic.List<IronmanUpgradeSlot> { UpgradeSlot(content, "PickSlot") });
            Set(upgrades, "coreSlots", new System.Collections.Generic.List<IronmanUpgradeSlot> { UpgradeSlot(content, "CoreSlot") });
            // The upgrades popup gets one template each for pick, core and unlocked slots.
            Set(upgrades, "unlockedSlots", new System.Collections.Generic.List<CapitalUpgradePreviewSlot> { PreviewSlot(content) });
            UpgradePreview<IronmanUpgradePreview>(content);

            // The calendar hangs directly off the HUD rather than being a popup.
            var calendar = Child(hud, "WorldCalendarDisplay");
            var display = calendar.AddComponent<WorldCalendarDisplay>();
            Set(display, "barTrigger", calendar.AddComponent<SimpleTooltipRemoteTrigger>());
            Set(display, "parent", Child(calendar, "BG").AddComponent<RectTransform>());
            Set(display, "bar", Child(calendar, "Fill").AddComponent<Slider>());
            // The finish button carries both its Button and its tooltip trigger, with the header,
            // its container and the particle highlight as children.
            var finish = Child(calendar, "FinishButton");
            Set(display, "finishButton", finish.AddComponent<Button>());
            Set(display, "finishButtonTrigger", finish.AddComponent<SimpleTooltipRemoteTrigger>());
            Set(display, "headerContainer", Child(finish, "FinishHeaderContainer"));
            Set(display, "finishHeader", Child(finish, "FinishHeader").AddComponent<TextMeshProUGUI>());
            Set(display, "finishHighlight", Child(finish, "Highlight").AddComponent<ParticleSystem>());
            Set(display, "finalGameMarker", Child(calendar, "FinalMarker").AddComponent<RectTransform>());
            // The final game slot and the city template are built by the same helper, under the
            // names FinalSlot and CitySlot.
            Set(display, "finalGameSlot", CitySlot(calendar, "FinalSlot"));
            Set(display, "citiesSlots", new System.Collections.Generic.List<WorldCalendarCitySlot> { CitySlot(calendar, "CitySlot") });

            var result = Popup<IronmanResultPopup>(hud, out content);
            Set(result, "button", Child(content, "ResultMenuButton").AddComponent<Button>());
            Set(result, "header", Child(content, "ResultHeader").AddComponent<TextMeshProUGUI>());
            Set(result, "desc", Child(content, "ResultDesc").AddComponent<TextMeshProUGUI>());
            Set(result, "sprite", Child(content, "Ilustration").AddComponent<Image>());
            // A single stat template, with label and value texts on their own children.
            var stat = Child(content, "StatSlot").AddComponent<LabelValueSlot>();
            Set(stat, "label", Child(stat.gameObject, "Label").AddComponent<TextMeshProUGUI>());
            Set(stat, "value", Child(stat.gameObject, "Value").AddComponent<TextMeshProUGUI>());
            Set(result, "statSlots", new System.Collections.Generic.List<LabelValueSlot> { stat });
            // PreviewSlot names its object UnlockedSlot here too, under the result popup's
            // content.
            Set(result, "unlocksSlots", new System.Collections.Generic.List<CapitalUpgradePreviewSlot> { PreviewSlot(content) });

            // The citadel goes under the map, not the HUD, with a collider for clicks and a
            // Highlight child.
            var citadel = Child(map, "IronmanCitadel");
            var helper = citadel.AddComponent<IronmanCitadelHelper>();
            Set(helper, "clickCollider", citadel.AddComponent<Collider2D>());
            Set(helper, "highlight", Child(citadel, "Highlight"));
        }

        // the ironman part of a slot in the menu's profiles popup (ProfilesPopup.ironmanSlots); the ProfileSlot fields
        // are the menu's, the clear tooltip sits on the slot's clear button
        static IronmanProfileSlot IronmanSlotFields(IronmanProfileSlot slot, Button clearButton)
        {
            var go = slot.gameObject;
            Set(slot, "statusHeader", Child(go, "StatusHeader").AddComponent<TextMeshProUGUI>());
            Set(slot, "status", Child(go, "Status").AddComponent<TextMeshProUGUI>());
            var losses = Child(go, "Losses");
            Set(slot, "losses", Child(losses, "Counter").AddComponent<TextMeshProUGUI>());
            Set(slot, "lossesTrigger", losses.AddComponent<SimpleTooltipRemoteTrigger>());
            // The clear tooltip goes on the clear button's own object, not on the slot.
            Set(slot, "clearTrigger", clearButton.gameObject.AddComponent<SimpleTooltipRemoteTrigger>());
            return slot;
        }

        /// <summary>
        /// Both the pick slots and the core slots come from this one builder, each with one price
        /// template.
        /// </summary>
        static IronmanUpgradeSlot UpgradeSlot(GameObject parent, string name)
        {
            var go = Child(parent, name);
            var slot = go.AddComponent<IronmanUpgradeSlot>();
            Set(slot, "button", go.AddComponent<Button>());
            Set(slot, "icon", Child(go, "Icon").AddComponent<Image>());
            Set(slot, "iconFrame", Child(go, "IconFrame").AddComponent<Image>());
            Set(slot, "frame", Child(go, "Frame").AddComponent<Image>());
            // The highlight has its own child, with its image on that same child.
            var highlight = Child(go, "SlotHighlight").AddComponent<UIHighlight>();
            Set(highlight, "image", highlight.gameObject.AddComponent<Image>());
            Set(slot, "highlight", highlight);
            Set(slot, "nameText", Child(go, "Name").AddComponent<TextMeshProUGUI>());
            Set(slot, "particle", Child(go, "Particle").AddComponent<ParticleSystem>());
            Set(slot, "priceSlots", new System.Collections.Generic.List<MetaCurrencySlot> { CurrencySlot(go) });
            return slot;
        }

        /// <summary>
        /// The object is always named UnlockedSlot. The slot starts hidden until an unlock fills
        /// it.
        /// </summary>
        static CapitalUpgradePreviewSlot PreviewSlot(GameObject parent)
        {
            var slot = Child(parent, "UnlockedSlot").AddComponent<CapitalUpgradePreviewSlot>();
            Set(slot, "icon", Child(slot.gameObject, "Icon").AddComponent<Image>());
            slot.gameObject.SetActive(false);
            return slot;
        }

        /// <summary>
        /// Each city slot has won and lost content objects, shown by whatever marks the city's
        /// result.
        /// </summary>
        static WorldCalendarCitySlot CitySlot(GameObject parent, string name)
        {
            var go = Child(parent, name);
            var slot = go.AddComponent<WorldCalendarCitySlot>();
            Set(slot, "rect", go.AddComponent<RectTransform>());
            Set(slot, "nameText", Child(go, "Name").AddComponent<TextMeshProUGUI>());
            Set(slot, "wonContent", Child(go, "Won"));
            Set(slot, "lostContent", Child(go, "Lost"));
            return slot;
        }

        // ---- scene 5: the ironman end cutscene, its timeline and the scream ----
        static void BuildIronmanCutsceneScene()
        {
            // The cutscene is built inactive and activated only after its director, scream source
            // and both clips are set.
            var go = Inactive("IronmanEndCutscene");
            var cutscene = go.AddComponent<IronmanEndCutsceneController>();
            Set(cutscene, "director", go.AddComponent<PlayableDirector>());
            Set(cutscene, "screamSource", Child(go, "Scream").AddComponent<AudioSource>());
            Set(cutscene, "maleScreamClip", Resources.Load<AudioClip>("Sounds/MaleScream"));
            Set(cutscene, "femaleScreamClip", Resources.Load<AudioClip>("Sounds/FemaleScream"));
            go.SetActive(true);
        }
    }
}
