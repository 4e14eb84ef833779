// The start (host/): the controls that no code creates. Scene 1: the autopause (the options' autopause toggles) and the
// keys over a hovered building, beside the game controller. The app: the play time beside the meta controller, the FPS
// counter on the main controller (kept across scenes), the version in the menu. Every scene: the game's keys locked
// while a text field is typed in, a blocker on each field that the scene holds.
using Rendania.Controller;
using Rendania.Controller.Buildings;
using Rendania.Controller.Meta;
using Rendania.View.Loading;
using Rendania.View.Menu;
using Rendania.View.Utils;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Rendania.Host
{
    public static partial class Program
    {
        // ---- scene 1: beside the game controller (called once the scene's text fields are made) ----
        static void SettlementControls(GameObject game)
        {
            Child(game, "AutopauseController").AddComponent<AutopauseController>();
            Child(game, "BuildingsInputController").AddComponent<BuildingsInputController>();
            KeysBlockers();
        }

        // ---- scene 0: the play time on the meta controller, the FPS counter on the main one, the version in the menu
        // (called once the scene's text fields are made) ----
        static void AppControls(GameObject main, GameObject meta, GameObject menu)
        {
            meta.AddComponent<MetaTimeController>();
            var fps = Child(main, "FpsCounter");
            Set(fps.AddComponent<FpsCounter>(), "counter", Child(fps, "Counter").AddComponent<TextMeshProUGUI>());
            var version = Child(menu, "VersionText");
            Set(version.AddComponent<VersionText>(), "text", version.AddComponent<TextMeshProUGUI>());
            KeysBlockers();
        }

        // ---- each scene, once built: a keys blocker on each of its text fields; where no overlay camera places the
        // on-screen keyboard (scene 0), its inspector position ----
        static void KeysBlockers()
        {
            var overlay = Object.FindObjectOfType<CameraRegister>(true) != null;
            foreach (var input in Object.FindObjectsOfType<TMP_InputField>(true))
            {
                if (input.GetComponent<InputFieldKeysBlocker>() != null) continue;
                var blocker = input.gameObject.AddComponent<InputFieldKeysBlocker>();
                Set(blocker, "input", input);
                if (!overlay) Set(blocker, "overridePosition", true);
            }
        }
    }
}
