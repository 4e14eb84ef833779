// The start (host/): the main menu's own views in scene 0: news, updates, roadmap, voting, profiles and the options (with the
// key bindings), and the reloader that follows a change of language; each with the serialized fields its code uses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Rendania.Model.Configs;
using Rendania.Narration.UI;
using Rendania.View;
using Rendania.View.GameNews;
using Rendania.View.HUD;
using Rendania.View.Menu;
using Rendania.View.Popups;
using Rendania.View.Popups.Demo;
using Rendania.View.Popups.GameMenu;
using Rendania.View.UI;
using Rendania.Voting;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rendania.Host
{
    public static partial class Program
    {
        /// <summary>
        /// Builds the menu's views as children of the menu in this order, so later siblings such as
        /// the options popup are drawn above earlier ones.
        /// </summary>
        static void MenuViews(GameObject menu)
        {
            menu.AddComponent<LanguageMenuReloader>();
            News(menu);
            Updates(menu);
            MenuButton<RoadmapButton>(menu);
            Roadmap(menu);
            Voting(menu);
            Profiles(menu);
            // C# evaluates the arguments left to right, so the OptionsButton object is made before
            // the OptionsPopup object, and the button's popup field gets the finished popup.
            Set(MenuButton<OptionsButton>(menu), "popup", Options(menu));
        }

        static void News(GameObject menu)
        {
            var go = Child(menu, "MenuNewsPanel");
            var panel = go.AddComponent<MenuNewsPanel>();
            Set(panel, "scroll", Ui<ScrollRect>(go, "Scroll"));
            Set(panel, "updatesButton", Ui<Button>(go, "UpdatesButton"));
            // An empty array: no layout groups are handed to the panel.
            Set(panel, "layouts", new LayoutGroup[0]);
            var slot = Ui<MenuNewsSlot>(go, "MenuNewsSlot");
            // The slot starts hidden and is the only entry in the panel's slot list.
            slot.gameObject.SetActive(false);
            Set(slot, "header", Text(slot.gameObject, "Header"));
            Set(slot, "content", Text(slot.gameObject, "Content"));
            // The link's text lives on a NewsLink child of a Link object, and the Button goes on
            // that text's own object, so the text itself takes the click.
            var link = Text(Child(slot.gameObject, "Link"), "NewsLink");
            Set(slot, "linkText", link);
            Set(slot, "linkButton", link.gameObject.AddComponent<Button>());
            Set(panel, "slots", new List<MenuNewsSlot> { slot });
        }

        // the updates popup: the entry shown (name, description, image) with the paging buttons
        static void Updates(GameObject menu)
        {
            var (popup, content) = Popup<UpdatesPopup>(menu);
            // Resources.Load gives null if no UpdatesContentConfig lies at this path under a
            // Resources folder.
            Set(popup, "config", Resources.Load<UpdatesContentConfig>("Configs/UpdatesContentConfig"));
            Set(popup, "closeButton", Ui<Button>(content, "UpdatesClose"));
            Set(popup, "moreButton", Ui<Button>(content, "UpdatesMore"));
            // The paging buttons and the shown entry's texts and image all sit under Current.
            var current = Child(content, "Current");
            Set(popup, "nextButton", Ui<Button>(current, "UpdatesNext"));
            Set(popup, "prevButton", Ui<Button>(current, "UpdatesPrev"));
            Set(popup, "nameText", Text(current, "Name"));
            Set(popup, "descText", Text(current, "Desc"));
            var image = Child(current, "Image");
            // imageParent gets the GameObject itself and image the Image on its child, so the two
            // fields point at different objects.
            Set(popup, "imageParent", image);
            Set(popup, "image", Ui<Image>(image, "Image"));
        }

        static void Roadmap(GameObject menu)
        {
            var (popup, content) = Popup<RoadmapPopup>(menu);
            Set(popup, "config", Resources.Load<RoadmapConfig>("Configs/RoadmapConfig"));
            Set(popup, "closeButton", Ui<Button>(content, "RoadmapClose"));
            Set(popup, "confirmButton", Ui<Button>(content, "RoadmapConfirm"));
            // A single hidden slot, the only entry in featureSlots; its checkmark is handed over
            // as a GameObject, not a component.
            var slot = Ui<RoadmapSlot>(content, "RoadmapSlot");
            slot.gameObject.SetActive(false);
            Set(slot, "icon", Ui<Image>(slot.gameObject, "Icon"));
            Set(slot, "iconFrame", Ui<Image>(slot.gameObject, "Frame"));
            Set(slot, "bg", Ui<Image>(slot.gameObject, "BG"));
            Set(slot, "checkmark", Child(slot.gameObject, "Checkmark"));
            Set(slot, "text", Text(slot.gameObject, "Desc"));
            Set(popup, "featureSlots", new List<RoadmapSlot> { slot });
        }

        static void Voting(GameObject menu)
        {
            // Built with MenuButton, so the panel's object is named VotingPanel and its button
            // field already holds a Button.
            var panel = MenuButton<VotingPanel>(menu);
            Set(panel, "timeText", Text(panel.gameObject, "Time"));
            // Made by hand rather than with Popup: Backdrop runs while Blend is the only child,
            // and Content, added after it, still comes later and is drawn on top.
            var popup = Backdrop(Ui<VotingPopup>(menu, "VotingPopup"));
            // Here the whole popup object is hidden, where Popup hides only its Content.
            popup.gameObject.SetActive(false);
            var content = Ui<RectTransform>(popup.gameObject, "Content");
            Set(popup, "content", content);
            Set(popup, "closeButton", Ui<Button>(content.gameObject, "VotingClose"));
            var slot = Ui<VotingPopupSlot>(content.gameObject, "VotingOption");
            Set(slot, "image", Ui<Image>(slot.gameObject, "Image"));
            Set(slot, "button", Ui<Button>(slot.gameObject, "Vote"));
            Set(slot, "desc", Text(slot.gameObject, "Desc"));
            Set(slot, "buttonText", Text(slot.gameObject, "Name"));
            Set(popup, "slots", new List<VotingPopupSlot> { slot });
            // The panel gets the popup only after all of the popup's fields are set.
            Set(panel, "popup", popup);
        }

        // the profiles: five slots (ProfileSlot1..5) and, on a tab of its own, a template slot for the ironman profiles
        static void Profiles(GameObject menu)
        {
            var panel = MenuButton<ProfilesPanel>(menu);
            Set(panel, "profileText", Text(panel.gameObject, "Text"));
            var (popup, content) = Popup<ProfilesPopup>(menu);
            Set(popup, "closeButton", Ui<Button>(content, "ProfilesClose"));
            var main = Child(content, "MainContent");
            var slots = new List<ProfileSlot>();
            // The bound is inclusive and counting starts at 1, so the list holds maxProfiles
            // slots, its index i−1 holding ProfileSlot i.
            for (int i = 1; i <= ProfilesPopup.maxProfiles; i++)
                slots.Add(ProfileSlot<ProfileSlot>(main, "ProfileSlot" + i));
            Set(popup, "slots", slots);
            var ironmanContent = Child(content, "IronmanContent");
            var ironman = ProfileSlot<IronmanProfileSlot>(ironmanContent, "IronmanSlot");
            // Each of these text fields gets a child named exactly after the field.
            foreach (var field in new[] { "statusHeader", "status", "losses" })
                Set(ironman, field, Text(ironman.gameObject, field));
            Set(ironman, "lossesTrigger", Ui<SimpleTooltipRemoteTrigger>(ironman.gameObject, "Losses"));
            // Clear is found, not made: ProfileSlot already created that child for clearButton,
            // and the tooltip trigger is added beside its Button; without that child Find returns
            // null and this line throws.
            Set(ironman, "clearTrigger", ironman.transform.Find("Clear").gameObject.AddComponent<SimpleTooltipRemoteTrigger>());
            Set(popup, "ironmanSlots", new List<IronmanProfileSlot> { ironman });
            // Tabs returns its buttons in the order given, so index 1 is the IronmanTab button.
            var tabs = Tabs(content, ("MainTab", main), ("IronmanTab", ironmanContent));
            Set(popup, "ironmanTab", tabs[1]);
            // Tabs added a Button to each tab object, so GetComponent finds it.
            Set(popup, "ironmanTabButton", tabs[1].GetComponent<Button>());
            Set(popup, "ironmanTabText", Text(tabs[1].gameObject, "Text"));
            // An array of maxProfiles entries with no sprite set.
            Set(popup, "icons", new Sprite[ProfilesPopup.maxProfiles]);
        }

        /// <summary>
        /// T is ProfileSlot or a subtype such as IronmanProfileSlot, so both kinds get the same
        /// base fields before the caller adds its own.
        /// </summary>
        static T ProfileSlot<T>(GameObject parent, string name) where T : ProfileSlot
        {
            var slot = Ui<T>(parent, name);
            var go = slot.gameObject;
            // newButton is put on the slot's own object, while Pick, Remove and Clear each get a
            // child of their own.
            Set(slot, "newButton", go.AddComponent<Button>());
            Set(slot, "pickButton", Ui<Button>(go, "Pick"));
            var remove = Ui<Button>(go, "Remove");
            // The Image becomes the Remove button's target graphic, the graphic that Selectable's
            // transitions tint; the slot's tooltip trigger sits on the same object.
            remove.targetGraphic = remove.gameObject.AddComponent<Image>();
            Set(slot, "removeButton", remove);
            Set(slot, "tooltipTrigger", remove.gameObject.AddComponent<SimpleTooltipRemoteTrigger>());
            Set(slot, "clearButton", Ui<Button>(go, "Clear"));
            Set(slot, "emptyText", Text(go, "EmptyText"));
            Set(slot, "dateText", Text(go, "Date"));
            Set(slot, "nameInput", Ui<TMP_InputField>(go, "Name"));
            Set(slot, "icon", Ui<Image>(Child(go, "IconFrame"), "Icon"));
            return slot;
        }

        // the options popup, inactive until shown: its plain controls each in a row of its own (the code hides some
        // rows) under the General tab, the shared buttons, the key bindings on a tab, and the Twitch tab's close button
        static OptionsPopup Options(GameObject parent)
        {
            // The popup object is inactive from the start, so none of the components below wake
            // while their fields are being filled.
            var go = Child(parent, "OptionsPopup");
            go.SetActive(false);
            var popup = Backdrop(go.AddComponent<OptionsPopup>());
            var content = Ui<RectTransform>(go, "Content").gameObject;
            // content.transform is the RectTransform that Ui added, handed over as a Transform.
            Set(popup, "content", content.transform);
            var general = Child(content, "GeneralContent");
            // Reflection picks only the non-public instance fields that OptionsPopup declares
            // itself; inherited and public fields are skipped, and of the rest only sliders,
            // toggles, dropdowns and texts are built here.
            foreach (var f in typeof(OptionsPopup).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (f.FieldType == typeof(Slider) || f.FieldType == typeof(Toggle) || f.FieldType == typeof(TMP_Dropdown) || f.FieldType == typeof(TMP_Text))
                {
                    // The control is named after the field; TMP_Text is abstract and cannot be
                    // added, so a TextMeshProUGUI is added for such a field.
                    var control = Ui(Child(general, "Row"), f.Name, f.FieldType == typeof(TMP_Text) ? typeof(TextMeshProUGUI) : f.FieldType);
                    // a slider clamps what it is given and hands it back to the pref: these hold the prefs' values
                    if (control is Slider slider && SliderRanges.TryGetValue(f.Name, out var range))
                    {
                        slider.minValue = range.min;
                        slider.maxValue = range.max;
                    }
                    Set(popup, f.Name, control);
                }
            // the narrator's hand: a slot a hand (male 0, female 1), each with its highlight, in the order of the hands
            var gender = Ui<OptionsGenderPicker>(general, "Gender");
            var hands = new GenderPickSlot[2];
            var highlights = new UIHighlight[2];
            for (var i = 0; i < hands.Length; i++)
            {
                // Both slots are children named GenderPickSlot and differ only in the gender
                // number set on them: the slot at index i gets gender i.
                hands[i] = Ui<GenderPickSlot>(gender.gameObject, "GenderPickSlot");
                Set(hands[i], "gender", i);
                Set(hands[i], "button", hands[i].gameObject.AddComponent<Button>());
                highlights[i] = Ui<UIHighlight>(hands[i].gameObject, "Highlight");
                Set(highlights[i], "image", highlights[i].gameObject.AddComponent<Image>());
            }
            Set(gender, "slots", hands);
            Set(gender, "highlights", highlights);
            Set(popup, "genderPicker", gender);
            // One template fuel toggle, the only entry in allowedFuelsSlots, with its
            // ToggleButton's checkmark given as a GameObject.
            var fuel = Ui<AllowedFuelToggle>(general, "AllowedFuel");
            var toggle = Ui<ToggleButton>(fuel.gameObject, "Toggle");
            Set(toggle, "button", toggle.gameObject.AddComponent<Button>());
            Set(toggle, "checkmark", Child(toggle.gameObject, "Checkmark"));
            Set(fuel, "toggle", toggle);
            Set(fuel, "label", Text(fuel.gameObject, "Label"));
            Set(popup, "allowedFuelsSlots", new List<AllowedFuelToggle> { fuel });

            var shared = Child(content, "SharedContent");
            // buttonsContent is the SharedContent object, which holds the close, reset and
            // tutorial skip buttons.
            Set(popup, "buttonsContent", shared);
            Set(popup, "closeButton", Ui<Button>(shared, "OptionsClose"));
            Set(popup, "resetButton", Ui<Button>(shared, "OptionsReset"));
            Set(popup, "tutorialSkipButton", Ui<Button>(shared, "SkipTutorial"));
            var twitch = Child(content, "TwitchContent");
            Set(popup, "twitchCloseButton", Ui<Button>(twitch, "TwitchClose"));
            TwitchContent(twitch);
            // KeyBindings runs while the arguments are evaluated, before Tabs does, so its content
            // object exists when the tab buttons are made; the Twitch content was filled just
            // above.
            Tabs(content, ("GeneralButton", general), ("KeyBindingsButton", KeyBindings(content)), ("TwitchButton", twitch));
            return popup;
        }

        /// <summary>
        /// Keys are the slider fields' names as the reflection in Options finds them; each pair is
        /// the (min, max) set on that slider.
        /// </summary>
        static readonly Dictionary<string, (float min, float max)> SliderRanges = new()
        {
            ["maxFPSSlider"] = (30, 240), ["uiScrollSensitivitySlider"] = (1, 100), ["shadowsFadeDistanceSlider"] = (10, 100)
        };

        // a click on a slider presses the pointer along it, "<slider> <fraction>" at that fraction of its length from the
        // left end (0 to 1), "<slider>" at its middle; the screen is the overlay canvas's space
        static bool ClickSlider(string line)
        {
            var words = line.Split(' ');
            // The last word counts as the fraction only when there are at least two words and it
            // parses with invariant culture: "maxFPSSlider 0.25" gives maxFPSSlider at 0.25, while
            // "Music Volume" and "slider 0,5" stay whole names at 0.5.
            var (named, along) = words.Length > 1 && float.TryParse(words[^1], NumberStyles.Float, CultureInfo.InvariantCulture, out var fraction)
                ? (string.Join(' ', words[..^1]), fraction) : (line, 0.5f);
            // Returns false when Target finds nothing or what it finds has no Slider.
            var slider = Target(named, out _)?.GetComponent<Slider>();
            if (slider == null) return false;
            var corners = new Vector3[4];
            ((RectTransform)slider.transform).GetWorldCorners(corners);
            // Vector3.Lerp clamps its fraction to 0..1, so a fraction of 2 presses the right end;
            // with edge middles at x 100 and 300 and y 50, a fraction of 0.25 presses at (150,
            // 50).
            PointerPress(slider.gameObject, new PointerEventData(EventSystem.current)
                { button = PointerEventData.InputButton.Left, position = Vector3.Lerp((corners[0] + corners[1]) / 2, (corners[2] + corners[3]) / 2, along) });
            return true;
        }

        // the key bindings tab: the prompt and a template slot of each kind (keyboard, mouse, building shortcut)
        static GameObject KeyBindings(GameObject content)
        {
            var go = Child(content, "KeyBindingsContent");
            // Hidden from the start, like the prompt below it.
            go.SetActive(false);
            var panel = go.AddComponent<KeyBindingsPanel>();
            var prompt = Ui<KeyBindingPrompt>(go, "KeyBindingPrompt");
            prompt.gameObject.SetActive(false);
            Set(prompt, "cancelButton", Ui<Button>(prompt.gameObject, "CancelBinding"));
            Set(prompt, "desc", Text(prompt.gameObject, "Desc"));
            Set(panel, "prompt", prompt);
            // One template slot of each kind, each the only entry in its list.
            var slot = Ui<KeyBindingSlot>(go, "KeyBindingSlot");
            Set(slot, "label", Text(slot.gameObject, "KeyLabel"));
            Set(slot, "current", Text(slot.gameObject, "Current"));
            Set(slot, "button", slot.gameObject.AddComponent<Button>());
            Set(panel, "slots", new List<KeyBindingSlot> { slot });
            var mouse = Ui<MouseBindingSlot>(go, "MouseBindingSlot");
            Set(mouse, "label", Text(mouse.gameObject, "Label"));
            Set(mouse, "tooltipTrigger", mouse.gameObject.AddComponent<SimpleTooltipRemoteTrigger>());
            Set(mouse, "dropdown", Ui<TMP_Dropdown>(mouse.gameObject, "MouseDropdown"));
            Set(panel, "mouseSlots", new List<MouseBindingSlot> { mouse });
            var building = Ui<BuildingKeyBindingSlot>(go, "BuildingKeyBindingSlot");
            Set(building, "dropdown", Ui<TMP_Dropdown>(building.gameObject, "BuildingDropdown"));
            Set(building, "currentKeyText", Text(building.gameObject, "Current"));
            Set(building, "button", building.gameObject.AddComponent<Button>());
            Set(panel, "buildingsSlots", new List<BuildingKeyBindingSlot> { building });
            return go;
        }

        // tabs that show one content at a time, the first picked at start
        static TabsButton[] Tabs(GameObject parent, params (string name, GameObject content)[] tabs)
        {
            var go = Child(parent, "Tabs");
            var buttons = new TabsButton[tabs.Length];
            for (int i = 0; i < tabs.Length; i++)
            {
                // Each button's object takes the name given with its content, e.g. GeneralButton.
                buttons[i] = Ui<TabsButton>(go, tabs[i].name);
                Set(buttons[i], "button", buttons[i].gameObject.AddComponent<Button>());
                Set(buttons[i], "animator", buttons[i].gameObject.AddComponent<Animator>());
                Set(buttons[i], "content", tabs[i].content);
            }
            // The TabsPanel sits on the Tabs object and gets the buttons in the order of the
            // arguments; the same array is returned to the caller.
            Set(go.AddComponent<TabsPanel>(), "buttons", buttons);
            return buttons;
        }

        // a popup whose code shows and hides its Content, named after its class
        static (T popup, GameObject content) Popup<T>(GameObject parent) where T : Popup
        {
            // The popup object takes the class's name, e.g. RoadmapPopup, and stays active; only
            // its Content is hidden.
            var popup = Ui<T>(parent, typeof(T).Name);
            var content = Ui<RectTransform>(popup.gameObject, "Content");
            content.gameObject.SetActive(false);
            Set(popup, "content", content);
            // Backdrop runs after Content exists, so its Blend image, moved to first sibling, is
            // drawn behind Content.
            Backdrop(popup);
            return (popup, content.gameObject);
        }

        // a popup's backdrop (Popup.blend), which its code shows with it and hides with it, behind its content: an image
        // stretched over the whole screen, as the popup is over its canvas; a view that is no popup gets none
        static T Backdrop<T>(T view) where T : Component
        {
            // A view that is no Popup comes back unchanged, so callers can pass any view through.
            if (!(view is Popup)) return view;
            var blend = Ui<Image>(view.gameObject, "Blend");
            blend.transform.SetAsFirstSibling();
            // Uses the view's RectTransform, adding one if it has none; anchors (0,0) to (1,1)
            // with a zero size delta make it and the blend each fill their parent, e.g. all
            // 1920×1080 of such a canvas.
            foreach (var rect in new[] { view.GetComponent<RectTransform>() ?? view.gameObject.AddComponent<RectTransform>(), blend.rectTransform })
                (rect.anchorMin, rect.anchorMax, rect.sizeDelta) = (Vector2.zero, Vector2.one, Vector2.zero);
            // The blend starts hidden, and its field holds it for the popup's code.
            blend.gameObject.SetActive(false);
            Set(view, "blend", blend);
            return view;
        }

        /// <summary>
        /// Typed wrapper of Ui; the cast holds because Ui returns exactly the component type it is
        /// given.
        /// </summary>
        static T Ui<T>(GameObject parent, string name) where T : Component => (T)Ui(parent, name, typeof(T));

        /// <summary>
        /// Every UI child gets a RectTransform first; when that is the type asked for, it is
        /// returned rather than added again.
        /// </summary>
        static Component Ui(GameObject parent, string name, Type type)
        {
            var go = Child(parent, name);
            var rect = go.AddComponent<RectTransform>();
            return type == typeof(RectTransform) ? rect : go.AddComponent(type);
        }

        /// <summary>
        /// Shorthand for a TextMeshProUGUI on a new child.
        /// </summary>
        static TextMeshProUGUI Text(GameObject parent, string name) => Ui<TextMeshProUGUI>(parent, name);
    }
}
