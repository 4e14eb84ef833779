// The start (host/): the objects of scene 0, the main menu.
using Rendania.Controller;
using Rendania.Model;
using Rendania.Model.Sound;
using Rendania.Sound;
using Rendania.View.Cameras;
using Rendania.View.Loading;
using Rendania.View.HUD;
using Rendania.View.Menu;
using Rendania.Tools.Runtime;
using QFSW.QC;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rendania.Host
{
    public static partial class Program
    {
        // ---- scene 0: the main controller with its references, and the meta controller ----
        static void BuildMainScene()
        {
            // Everything built here stays inactive until the SetActive calls at the end, so the
            // components added below wake only after every reference they are handed has been set.
            var main = Inactive("MainController");
            var sounds = Child(main, "SoundsManager");
            var soundsManager = sounds.AddComponent<SoundsManager>();
            // Each audio source sits on a child of its own, so the manager's two fields point at
            // two separate sources.
            Set(soundsManager, "buttonAudioSource", Child(sounds, "ButtonSource").AddComponent<AudioSource>());
            Set(soundsManager, "effect3DPreset", Child(sounds, "Effect3DPreset").AddComponent<AudioSource>());

            var loading = Child(main, "LoadingScreen");
            // Hidden from the start, so activating the main controller neither shows the loading
            // screen nor wakes it; its own code is left to show it.
            loading.SetActive(false);
            var loadingScreen = loading.AddComponent<LoadingScreen>();
            Set(loadingScreen, "throbber", Child(loading, "Throbber").AddComponent<RectTransform>());
            Set(loadingScreen, "throbberSpeed", 1f);
            Set(loadingScreen, "tipText", Child(loading, "Tip").AddComponent<TextMeshProUGUI>());

            var popup = Child(main, "ErrorPopup");
            popup.SetActive(false);
            var errorPopup = popup.AddComponent<ErrorPopup>();
            var content = Child(popup, "Content");
            Set(errorPopup, "newGameButton", Child(content, "NewGameButton").AddComponent<Button>());
            Set(errorPopup, "menuButton", Child(content, "MenuButton").AddComponent<Button>());
            Set(errorPopup, "header", Child(content, "Header").AddComponent<TextMeshProUGUI>());
            Set(errorPopup, "desc", Child(content, "Desc").AddComponent<TextMeshProUGUI>());

            // The references are filled before MainController is added and before anything is
            // active, so the controller finds them in place once it wakes.
            var refs = main.AddComponent<ControllerReferences>();
            // Resources.Load gives null when no asset of that type lies at that path in a
            // Resources folder, which would leave the reference empty.
            refs.settings = Resources.Load<Settings>("Settings");
            refs.prefabs = Resources.Load<Prefabs>("Prefabs");
            refs.sounds = Resources.Load<SoundReferences>("SoundReferences");
            refs.soundsManager = soundsManager;
            refs.loadingScreen = loadingScreen;
            refs.errorPopup = errorPopup;
            main.AddComponent<MainController>();
            // The scene's event system; ClickSlider builds its pointer events on
            // EventSystem.current.
            Child(main, "EventSystem").AddComponent<EventSystem>();
            AppTools(main);

            var meta = Inactive("MetaController");
            meta.AddComponent<MetaController>();
            // The menu is a root of its own with its own canvas, and the GraphicRaycaster lets its
            // buttons take clicks.
            var menu = Inactive("Menu");
            menu.AddComponent<Canvas>();
            menu.AddComponent<GraphicRaycaster>();
            MenuButton<NewGameButton>(menu);
            MenuButton<LoadGameButton>(menu);
            MenuButton<QuitAppButton>(menu);
            Decision(menu);
            MenuViews(menu);
            CapitalRefundNotice(menu);
            // the app's popups, kept across scenes with the main controller, on a canvas of their own
            var popups = Child(main, "AppPopups");
            popups.AddComponent<Canvas>();
            popups.AddComponent<GraphicRaycaster>();
            AppViews(main, popups, menu);
            TwitchErrorQuestion(popups);
            // Null when a console already exists, hence the null-conditional activation below.
            var console = DeveloperConsole();
            AppControls(main, meta, menu);
            // Each SetActive(true) wakes that object's components at once, so the main
            // controller's wake first, then the meta controller's, the menu's and the console's;
            // the loading screen and error popup stay inactive.
            main.SetActive(true);
            meta.SetActive(true);
            menu.SetActive(true);
            console?.SetActive(true);
        }

        // a menu button: an object named after its class, with the Button that its code listens to
        static T MenuButton<T>(GameObject parent) where T : Component
        {
            var go = Child(parent, typeof(T).Name);
            // A UI object needs a RectTransform, which takes the place of the plain Transform.
            go.AddComponent<RectTransform>();
            var button = go.AddComponent<Button>();
            var component = go.AddComponent<T>();
            // T must have a field named button, which gets the Button on the same object; the
            // component is returned for callers that fill more fields.
            Set(component, "button", button);
            return component;
        }

        // the yes/no question that the scene's code asks through GetDecisionPopup
        static DecisionPopup Decision(GameObject parent)
        {
            var go = Child(parent, "DecisionPopup");
            var content = Child(go, "Content");
            // Content already exists here, so the Blend image that Backdrop adds when
            // DecisionPopup is a Popup goes before it and is drawn behind it.
            var popup = Backdrop(go.AddComponent<DecisionPopup>());
            Set(popup, "content", content.AddComponent<RectTransform>());
            Set(popup, "header", Child(content, "Header").AddComponent<TextMeshProUGUI>());
            Set(popup, "desc", Child(content, "Desc").AddComponent<TextMeshProUGUI>());
            Set(popup, "confirmButton", Child(content, "ConfirmButton").AddComponent<Button>());
            Set(popup, "cancelButton", Child(content, "CancelButton").AddComponent<Button>());
            // Hidden after its children are made, so the whole question stays out of sight until
            // the popup's code shows it.
            content.SetActive(false);
            return popup;
        }

        // the developer console, on its own object kept across scenes, with the locker that opens it
        static GameObject DeveloperConsole()
        {
            // The search includes inactive objects; when a console is already kept across scenes,
            // it is left as it is and nothing new is made.
            if (Object.FindObjectOfType<QuantumConsole>(true) != null) return null;
            var go = Inactive("QuantumConsole");
            var console = go.AddComponent<QuantumConsole>();
            var canvas = go.AddComponent<Canvas>();
            var locker = go.AddComponent<QuantumConsoleInputLocker>();
            Set(locker, "console", console);
            Set(locker, "canvas", canvas);
            // Kept when later scenes load, which is why the search above looks for an existing one
            // first.
            Object.DontDestroyOnLoad(go);
            return go;
        }
    }
}
