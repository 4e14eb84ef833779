// The start (host/): the objects of scene 1, the settlement, and of scene 4, the intro.
using Rendania.Controller;
using Rendania.Controller.Generator;
using Rendania.Controller.Villagers;
using Rendania.Intro;
using Rendania.View;
using Rendania.View.Cameras;
using Rendania.View.HUD;
using Rendania.View.Popups;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

namespace Rendania.Host
{
    public static partial class Program
    {
        // ---- scene 4: the intro, its timeline director ----
        static void BuildIntroScene()
        {
            // The intro is built inactive, gets its director, and is only then activated, so the
            // controller has the director when it first runs.
            var intro = Inactive("IntroController");
            var director = intro.AddComponent<PlayableDirector>();
            Set(intro.AddComponent<IntroController>(), "director", director);
            intro.SetActive(true);
        }

        // ---- scene 1: the game controller with its references, the loader, the villagers and the HUD's clocks ----
        static void BuildGameScene()
        {
            // the camera rig: the controller pans the rig, turns its rotator; the camera looks down at the rig
            var rig = Inactive("CameraRig");
            // The controller sits on the rig root, with the rotator and its marker as children.
            var cameraController = rig.AddComponent<CameraController>();
            var rotator = Child(rig, "Rotator");
            Set(cameraController, "rotator", rotator.transform);
            Set(cameraController, "rotationMarker", Child(rotator, "RotationMarker").transform);
            var cameraObject = Child(rotator, "Main Camera");
            // The MainCamera tag is what lets Camera.main find this camera.
            cameraObject.tag = "MainCamera";
            // The camera sits twelve units up and twelve back, pitched 45 degrees down. Because
            // the rise equals the distance back, its view line passes through the rotator's
            // origin.
            cameraObject.transform.localPosition = new Vector3(0, 12, -12);
            cameraObject.transform.localRotation = Quaternion.Euler(45, 0, 0);
            var camera = cameraObject.AddComponent<Camera>();
            // the listener, whose volume follows the options' master volume
            cameraObject.AddComponent<AudioListener>();
            cameraObject.AddComponent<Rendania.View.ListenerVolumeAdjuster>();

            var hud = Inactive("HUD");
            var canvas = hud.AddComponent<Canvas>();
            hud.AddComponent<GraphicRaycaster>();

            var game = Inactive("GameController");
            // The references are filled in before GameController is added, while the object is
            // still inactive.
            var refs = game.AddComponent<GameControllerReferences>();
            refs.mainCamera = camera;
            refs.cameraController = cameraController;
            refs.HUD = canvas;
            game.AddComponent<GameController>();

            var loader = Inactive("GameLoader");
            var gameLoader = loader.AddComponent<GameLoader>();
            gameLoader.mapGenerator = Child(loader, "MapGenerator").AddComponent<MapGenerator>();
            gameLoader.fieldsPrefab = Resources.Load<Field>("Game/Field");
            loader.AddComponent<InitialVillagersController>();

            var calendar = Child(hud, "CalendarDisplay");
            calendar.AddComponent<RectTransform>();
            var calendarDisplay = calendar.AddComponent<CalendarDisplay>();
            Set(calendarDisplay, "icon", Child(calendar, "Icon").AddComponent<Image>());
            Set(calendarDisplay, "progressBar", Child(calendar, "ProgressBar").AddComponent<Image>());
            Set(calendarDisplay, "yearCounter", Child(calendar, "YearCounter").AddComponent<TextMeshProUGUI>());
            // the tooltip that the calendar shows while the pointer is over it: the season's text and the time to the next
            var tooltip = Ui<TimeTooltip>(calendar, "Tooltip");
            Set(tooltip, "rect", tooltip.GetComponent<RectTransform>());
            Set(tooltip, "settingsOverride", tooltip.gameObject.AddComponent<TooltipSettingsOverride>());
            // The settings go on the override added just above, turning off the tooltip's
            // animation.
            tooltip.GetComponent<TooltipSettingsOverride>().settings = new TooltipSettings { noAnimation = true };
            Set(tooltip, "headerText", Text(tooltip.gameObject, "Header"));
            Set(tooltip, "timeText", Text(tooltip.gameObject, "Time"));
            // The tooltip starts hidden; the calendar shows it.
            tooltip.gameObject.SetActive(false);
            Set(calendarDisplay, "tooltip", tooltip);
            var blend = Child(hud, "SavingBlend");
            Set(blend.AddComponent<SavingBlend>(), "canvas", blend.AddComponent<Canvas>());
            // The order of these builders matters. GameMenu runs before GameTools, which looks
            // under the HUD, inactive objects included, for the GameMenuPopup to give it the
            // options popup.
            MenuButton<GameMenuButton>(hud);
            GameMenu(hud);
            Decision(hud);
            GameTools(game, hud, camera);
            BuildConstruction(hud);
            SettlementHUD(hud);
            SettlementEvents(hud);
            SettlementTooltips(hud);
            SettlementEnd(hud);
            TutorialGame(hud);
            TwitchFactionViews(game);
            WorldGames(game, hud);
            Blight(hud);
            AltarViews(hud);
            SettlementMarkers(hud);
            SettlementStatus(hud);
            SettlementOverlays(hud);
            SettlementControls(game);

            // Activation comes last, after everything is wired: the game, then the rig, the loader
            // and the HUD.
            game.SetActive(true);
            rig.SetActive(true);
            loader.SetActive(true);
            hud.SetActive(true);
        }

        // the game menu, opened by GameMenuButton, with the buttons its code wires and QuitGameButton
        static void GameMenu(GameObject hud)
        {
            var go = Child(hud, "GameMenuPopup");
            var content = Child(go, "Content");
            var popup = Backdrop(go.AddComponent<GameMenuPopup>());
            Set(popup, "content", content.AddComponent<RectTransform>());
            Set(popup, "canvasGroup", go.AddComponent<CanvasGroup>());
            // Drops the trailing "Button" and uppercases the first letter: "optionsButton" has
            // length 13, Substring(1, 6) is "ptions", giving "Options". "closeButton" gives
            // "Close".
            foreach (var name in new[] { "optionsButton", "closeButton", "hideButton", "reportButton", "abandonButton", "wikiButton", "goalsButton" })
                Set(popup, name, Child(content, char.ToUpper(name[0]) + name.Substring(1, name.Length - 7)).AddComponent<Button>());
            Set(popup, "reportButtonText", Child(content, "ReportText").AddComponent<TextMeshProUGUI>());
            Set(popup, "abandonButtonText", Child(content, "AbandonText").AddComponent<TextMeshProUGUI>());
            MenuButton<QuitGameButton>(content);
            // The menu's content starts hidden.
            content.SetActive(false);
        }
    }
}
