// The start (host/): scene 3's second and third decisions of a world event; scene 1's seal game: the seal's plagues, its
// panel (the picked seal's kit: a slot a part, with its order's objectives and complete button) and its closing once
// completed.
using System.Collections.Generic;
using Rendania.Buildings.UI.Seals;
using Rendania.Controller.Buildings;
using Rendania.View;
using Rendania.View.HUD;
using Rendania.View.HUD.Orders;
using Rendania.View.UI;
using Rendania.WorldMap.UI.WorldEvents;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Host
{
    public static partial class Program
    {
        // ---- scene 3: the world event popup's second and third decision buttons, as many as the event has options ----
        static void WorldGamesMap(GameObject hud)
        {
            // GetComponentInChildren with true also searches inactive children, so the popup is
            // found even while it is hidden.
            var popup = hud.GetComponentInChildren<WorldEventPopup>(true);
            var content = popup.transform.Find("Content");
            // The existing Decision button's view comes first, so the popup's list runs Decision,
            // GameDecision, GoalDecision, the order of the event's first, second and third
            // decisions.
            var buttons = new List<WorldEventDecisionButton> { content.Find("Decision").GetComponent<WorldEventDecisionButton>() };
            foreach (var name in new[] { "GameDecision", "GoalDecision" })
            {
                // Each added decision gets the same three fields the first one uses: its button,
                // its text and a tooltip trigger on its Tooltip child.
                var decision = Child(content.gameObject, name).AddComponent<WorldEventDecisionButton>();
                Set(decision, "button", UIButton(decision.gameObject, null));
                Set(decision, "text", Text(decision.gameObject, "Text"));
                Set(decision, "trigger", Child(decision.gameObject, "Tooltip").AddComponent<SimpleTooltipRemoteTrigger>());
                buttons.Add(decision);
            }
            // This list replaces the popup's buttons field, so it must hold all three views, the
            // first one included.
            Set(popup, "buttons", buttons);
        }

        // ---- scene 1: the seal game ----
        static void WorldGames(GameObject game, GameObject hud)
        {
            // The seal game's director and plague controller sit under the game object, apart from
            // the panel built on the HUD below.
            Child(game, "SealDirector").AddComponent<SealDirector>();
            Child(game, "SealPlaguesController").AddComponent<SealPlaguesController>();

            var panel = Popup<SealPanel>(hud, out var content);
            Set(panel, "hideButton", UIButton(content, "HideButton"));
            var dialogue = Child(content, "Dialogue").AddComponent<SealDialoguePanel>();
            // The dialogue's typer sits on Label and types into the text at Label/Text.
            var typer = Child(dialogue.gameObject, "Label").AddComponent<TextTyper>();
            Set(typer, "textMesh", Text(typer.gameObject, "Text"));
            Set(dialogue, "typer", typer);
            Set(panel, "dialoguePanel", dialogue);
            var guardian = Child(content, "GuardianPanel").AddComponent<SealGuardianPanel>();
            // The guardian panel gets a single kit slot: its icon is an Image on the slot itself,
            // and its highlight is a separate child with its own Image.
            var kit = Child(guardian.gameObject, "Kit").AddComponent<SealGuardianPartSlot>();
            Set(kit, "icon", kit.gameObject.AddComponent<Image>());
            var highlight = Child(kit.gameObject, "Highlight").AddComponent<UIHighlight>();
            Set(highlight, "image", highlight.gameObject.AddComponent<Image>());
            Set(kit, "highlight", highlight);
            Set(kit, "trigger", kit.gameObject.AddComponent<SimpleTooltipRemoteTrigger>());
            Set(guardian, "slots", new[] { kit });
            Set(panel, "guardianPanel", guardian);

            // One part slot is wired as the panel's slot list, holding its icon and tooltip,
            // header, complete button, particle, the logics' grid and a track toggle.
            var part = Child(content, "PartSlot").AddComponent<PartSlot>();
            Set(part, "icon", Child(part.gameObject, "Icon").AddComponent<Image>());
            Set(part, "iconTrigger", Child(part.gameObject, "IconParent").AddComponent<SimpleTooltipRemoteTrigger>());
            Set(part, "nameText", Text(part.gameObject, "Header"));
            Set(part, "completeButtonText", Text(part.gameObject, "ButtonText"));
            Set(part, "completeButton", Child(part.gameObject, "CompleteButton").AddComponent<ButtonAdv>());
            Set(part, "particle", Child(part.gameObject, "Particle").AddComponent<ParticleSystem>());
            Set(part, "layout", Child(part.gameObject, "Logics").AddComponent<GridLayout>());
            // The track toggle is built like the seal contract toggle of the world tutorial: a
            // ToggleButton with its own Button and a Checkmark child.
            var track = Child(part.gameObject, "TrackToggle").AddComponent<ToggleButton>();
            Set(track, "button", track.gameObject.AddComponent<Button>());
            Set(track, "checkmark", Child(track.gameObject, "Checkmark"));
            Set(part, "trackToggle", track);
            // The part's objectives list holds one objective slot, whose type icon sits two levels
            // down at LogicType/Icon.
            var objective = Ui<ObjectiveSlot>(part.gameObject, "Objective");
            Set(objective, "icon", Child(objective.gameObject, "Icon").AddComponent<Image>());
            Set(objective, "typeIcon", Child(Child(objective.gameObject, "LogicType"), "Icon").AddComponent<Image>());
            Set(objective, "counter", Text(Child(objective.gameObject, "Counter"), "Text"));
            Set(part, "objectivesSlots", new List<ObjectiveSlot> { objective });
            Set(panel, "slots", new List<PartSlot> { part });
        }
    }
}
