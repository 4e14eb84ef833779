/*
 * Builds the game's input action asset in code: two static tables give each action's name and
 * starting binding, the constructor turns them into the Default and UI maps, and two small wrapper
 * structs hand the actions out as properties. Each property finds its action by its own property
 * name, so a table entry and its property must be spelled exactly alike. Enable and Disable switch
 * the whole asset, while DefaultActions can also switch its own map alone.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Rendania.Services
{
    /// <summary>
    /// The game's input actions, in the shape of the class the input package generates from an
    /// actions asset: the "Default" map holds the keyboard actions (players rebind them, and
    /// ClientPrefs stores the overrides of this first map), the "UI" map the gamepad's virtual
    /// mouse and camera. Each action starts with one plain binding.
    /// </summary>
    public class InputConfig
    {
        /// <summary>
        /// One entry per Default action, each made a Button with this single binding and added in
        /// this order; every name must match a DefaultActions property of the same spelling, since
        /// that property looks the action up by name and throws when it is missing.
        /// </summary>
        static readonly (string name, string binding)[] DefaultBindings =
        {
            ("AnyKeyboard", "<Keyboard>/anyKey"),
            ("Cancel", "<Keyboard>/escape"),
            ("Confirm", "<Keyboard>/enter"),
            ("ContinueTutorial", "<Keyboard>/anyKey"),
            ("InputModifierMore", "<Keyboard>/leftShift"),
            ("InputModifierControl", "<Keyboard>/leftCtrl"),
            ("InputModifierAlternative", "<Keyboard>/leftAlt"),
            ("CameraForward", "<Keyboard>/w"),
            ("CameraBackward", "<Keyboard>/s"),
            ("CameraLeft", "<Keyboard>/a"),
            ("CameraRight", "<Keyboard>/d"),
            ("CameraRotateLeft", "<Keyboard>/q"),
            ("CameraRotateRight", "<Keyboard>/e"),
            ("CameraReset", "<Keyboard>/home"),
            ("CameraSprint", "<Keyboard>/leftShift"),
            ("Pause", "<Keyboard>/space"),
            ("GameSpeed1", "<Keyboard>/1"),
            ("GameSpeed2", "<Keyboard>/2"),
            ("GameSpeed3", "<Keyboard>/3"),
            ("GameSpeed4", "<Keyboard>/4"),
            ("TimeFaster", "<Keyboard>/equals"),
            ("TimeSlower", "<Keyboard>/minus"),
            ("RaceHighlight", "<Keyboard>/g"),
            ("HighlightResources", "<Keyboard>/tab"),
            ("HighlightRecipes", "<Keyboard>/h"),
            ("RainpunkOverlay", "<Keyboard>/j"),
            ("BlightOverlay", "<Keyboard>/b"),
            ("MoveBuilding", "<Keyboard>/m"),
            ("SleepBuilding", "<Keyboard>/z"),
            ("BuildingRotation", "<Keyboard>/r"),
            ("CopyBuilding", "<Keyboard>/v"),
            ("ContinuousConstruction", "<Keyboard>/leftShift"),
            ("MoveToNextBuilding", "<Keyboard>/period"),
            ("MoveToPrevBuilding", "<Keyboard>/comma"),
            ("RemovalButton", "<Keyboard>/delete"),
            ("MarkingTrees", "<Keyboard>/t"),
            ("ClearingTreesMarking", "<Keyboard>/y"),
            ("RecipesPopup", "<Keyboard>/p"),
            ("ConsumptionPopup", "<Keyboard>/c"),
            ("ResetRecipesPopup", "<Keyboard>/backspace"),
            ("OrdersPopup", "<Keyboard>/o"),
            ("TradeRoutesPopup", "<Keyboard>/l"),
            ("HideUI", "<Keyboard>/f12"),
            ("SubmitReport", "<Keyboard>/f8"),
            ("Screenshot", "<Keyboard>/printScreen"),
            ("RecordMode", "<Keyboard>/scrollLock"),
            ("TimelapsRecordMode", "<Keyboard>/pause"),
            ("BuildingShortcut0", "<Keyboard>/f1"),
            ("BuildingShortcut1", "<Keyboard>/f2"),
            ("BuildingShortcut2", "<Keyboard>/f3"),
            ("BuildingShortcut3", "<Keyboard>/f4"),
            ("BuildingShortcut4", "<Keyboard>/f5"),
            ("BuildingShortcut5", "<Keyboard>/f6"),
            ("BuildingShortcut6", "<Keyboard>/f7"),
            ("BuildingShortcut7", "<Keyboard>/f9"),
            ("BuildingShortcut8", "<Keyboard>/f10"),
            ("BuildingShortcut9", "<Keyboard>/f11"),
            ("DevConsole", "<Keyboard>/backquote"),
            ("DevController", "<Keyboard>/numpadDivide"),
            ("DevRec", "<Keyboard>/numpadPeriod"),
            ("DevSave", "<Keyboard>/numpadEnter"),
            ("DevNextSeason", "<Keyboard>/numpadPlus"),
            ("DevReputationButton", "<Keyboard>/numpadMinus"),
            ("DevSeasonRewardsButton", "<Keyboard>/numpadMultiply"),
            ("DevLoad1", "<Keyboard>/numpad1"),
            ("DevLoad2", "<Keyboard>/numpad2"),
            ("DevLoad3", "<Keyboard>/numpad3"),
            ("DevLoad4", "<Keyboard>/numpad4"),
            ("DevLoad5", "<Keyboard>/numpad5"),
            ("DevLoad6", "<Keyboard>/numpad6"),
            ("DevLoad7", "<Keyboard>/numpad7"),
            ("DevLoad8", "<Keyboard>/numpad8"),
            ("DevLoad9", "<Keyboard>/numpad9"),
            ("DevLoad10", "<Keyboard>/numpad0"),
        };

        /// <summary>
        /// The UI entries carry their own action type: the two sticks are Value actions, read for
        /// the stick's Vector2 position, and the gamepad buttons and triggers are Button actions.
        /// </summary>
        static readonly (string name, InputActionType type, string binding)[] UIBindings =
        {
            ("VirtualStick", InputActionType.Value, "<Gamepad>/leftStick"),
            ("VirtualCameraStick", InputActionType.Value, "<Gamepad>/rightStick"),
            ("VirtualLMB", InputActionType.Button, "<Gamepad>/buttonSouth"),
            ("VirtualRMB", InputActionType.Button, "<Gamepad>/buttonEast"),
            ("VirtualMMB", InputActionType.Button, "<Gamepad>/buttonWest"),
            ("VirtualZoomIn", InputActionType.Button, "<Gamepad>/rightTrigger"),
            ("VirtualZoomOut", InputActionType.Button, "<Gamepad>/leftTrigger"),
        };

        /// <summary>
        /// Set once in the constructor and never replaced; every map and action this wrapper hands
        /// out lives in it.
        /// </summary>
        public InputActionAsset asset { get; }

        /// <summary>
        /// The wrapper structs reach their map through these fields, with no lookup of the map by
        /// name.
        /// </summary>
        readonly InputActionMap m_Default;
        readonly InputActionMap m_UI;

        /// <summary>
        /// Builds everything at once, so an instance is ready to enable as soon as it exists; each
        /// instance makes its own asset, so bindings changed on one leave another as it was.
        /// </summary>
        public InputConfig()
        {
            asset = ScriptableObject.CreateInstance<InputActionAsset>();

            // Added before UI, so Default is the asset's first map; swapping these two blocks
            // changes which map comes first.
            m_Default = asset.AddActionMap("Default");
            // Every Default action is a Button; InputModifierMore, CameraSprint and
            // ContinuousConstruction all start on left Shift, and AnyKeyboard and ContinueTutorial
            // both on any key, so each action sharing a key sees the same press.
            foreach (var (name, binding) in DefaultBindings)
                m_Default.AddAction(name, InputActionType.Button, binding);

            m_UI = asset.AddActionMap("UI");
            foreach (var (name, type, binding) in UIBindings)
                m_UI.AddAction(name, type, binding);
        }

        /// <summary>
        /// Enables every map in the asset, Default and UI alike; the actions read no input until
        /// this or a map's own Enable has run.
        /// </summary>
        public void Enable() => asset.Enable();

        /// <summary>
        /// Disables both maps, including one enabled earlier through DefaultActions.Enable.
        /// </summary>
        public void Disable() => asset.Disable();

        /// <summary>
        /// A fresh struct on each read; it holds only a reference back to this instance, so every
        /// copy acts on the same map.
        /// </summary>
        public DefaultActions Default => new DefaultActions(this);

        public UIActions UI => new UIActions(this);

        /// <summary>
        /// Typed access to the Default map; a default(DefaultActions) has no wrapper and throws a
        /// null reference on first use.
        /// </summary>
        public struct DefaultActions
        {
            readonly InputConfig m_Wrapper;

            public DefaultActions(InputConfig wrapper)
            {
                m_Wrapper = wrapper;
            }

            /// <summary>
            /// CallerMemberName passes the calling property's name, so AnyKeyboard looks up the
            /// action named AnyKeyboard; the lookup runs on every access, and with throwIfNotFound
            /// set a property whose name has no entry in DefaultBindings throws rather than
            /// returning null.
            /// </summary>
            InputAction Action([CallerMemberName] string name = null) => m_Wrapper.m_Default.FindAction(name, true);

            /// <summary>
            /// Switch only the Default map and leave UI as it is.
            /// </summary>
            public void Enable() => m_Wrapper.m_Default.Enable();
            public void Disable() => m_Wrapper.m_Default.Disable();

            public InputAction AnyKeyboard => Action();
            public InputAction Cancel => Action();
            public InputAction Confirm => Action();
            public InputAction ContinueTutorial => Action();
            public InputAction InputModifierMore => Action();
            public InputAction InputModifierControl => Action();
            public InputAction InputModifierAlternative => Action();
            public InputAction CameraForward => Action();
            public InputAction CameraBackward => Action();
            public InputAction CameraLeft => Action();
            public InputAction CameraRight => Action();
            public InputAction CameraRotateLeft => Action();
            public InputAction CameraRotateRight => Action();
            public InputAction CameraReset => Action();
            public InputAction CameraSprint => Action();
            public InputAction Pause => Action();
            public InputAction GameSpeed1 => Action();
            public InputAction GameSpeed2 => Action();
            public InputAction GameSpeed3 => Action();
            public InputAction GameSpeed4 => Action();
            public InputAction TimeFaster => Action();
            public InputAction TimeSlower => Action();
            public InputAction RaceHighlight => Action();
            public InputAction HighlightResources => Action();
            public InputAction HighlightRecipes => Action();
            public InputAction RainpunkOverlay => Action();
            public InputAction BlightOverlay => Action();
            public InputAction MoveBuilding => Action();
            public InputAction SleepBuilding => Action();
            public InputAction BuildingRotation => Action();
            public InputAction CopyBuilding => Action();
            public InputAction ContinuousConstruction => Action();
            public InputAction MoveToNextBuilding => Action();
            public InputAction MoveToPrevBuilding => Action();
            public InputAction RemovalButton => Action();
            public InputAction MarkingTrees => Action();
            public InputAction ClearingTreesMarking => Action();
            public InputAction RecipesPopup => Action();
            public InputAction ConsumptionPopup => Action();
            public InputAction ResetRecipesPopup => Action();
            public InputAction OrdersPopup => Action();
            public InputAction TradeRoutesPopup => Action();
            public InputAction HideUI => Action();
            public InputAction SubmitReport => Action();
            public InputAction Screenshot => Action();
            public InputAction RecordMode => Action();
            public InputAction TimelapsRecordMode => Action();
            public InputAction BuildingShortcut0 => Action();
            public InputAction BuildingShortcut1 => Action();
            public InputAction BuildingShortcut2 => Action();
            public InputAction BuildingShortcut3 => Action();
            public InputAction BuildingShortcut4 => Action();
            public InputAction BuildingShortcut5 => Action();
            public InputAction BuildingShortcut6 => Action();
            /// <summary>
            /// Shortcuts 0 to 6 sit on F1 to F7; F8 belongs to SubmitReport, and shortcuts 7 to 9
            /// sit on F9 to F11, with F12 on HideUI.
            /// </summary>
            public InputAction BuildingShortcut7 => Action();
            public InputAction BuildingShortcut8 => Action();
            public InputAction BuildingShortcut9 => Action();
            public InputAction DevConsole => Action();
            public InputAction DevController => Action();
            public InputAction DevRec => Action();
            public InputAction DevSave => Action();
            public InputAction DevNextSeason => Action();
            public InputAction DevReputationButton => Action();
            public InputAction DevSeasonRewardsButton => Action();
            /// <summary>
            /// DevLoad1 to DevLoad9 follow numpad 1 to 9, and DevLoad10 takes numpad 0.
            /// </summary>
            public InputAction DevLoad1 => Action();
            public InputAction DevLoad2 => Action();
            public InputAction DevLoad3 => Action();
            public InputAction DevLoad4 => Action();
            public InputAction DevLoad5 => Action();
            public InputAction DevLoad6 => Action();
            public InputAction DevLoad7 => Action();
            public InputAction DevLoad8 => Action();
            public InputAction DevLoad9 => Action();
            public InputAction DevLoad10 => Action();
        }

        /// <summary>
        /// Typed access to the UI map; unlike DefaultActions it has no Enable or Disable of its
        /// own, so the UI map is switched through InputConfig.Enable and Disable or through the
        /// asset.
        /// </summary>
        public struct UIActions
        {
            readonly InputConfig m_Wrapper;

            public UIActions(InputConfig wrapper)
            {
                m_Wrapper = wrapper;
            }

            /// <summary>
            /// The same name lookup as in DefaultActions, run against the UI map, so each property
            /// here must match an entry of UIBindings.
            /// </summary>
            InputAction Action([CallerMemberName] string name = null) => m_Wrapper.m_UI.FindAction(name, true);

            /// <summary>
            /// VirtualStick and VirtualCameraStick are Value actions, read for the stick's
            /// position; the properties below them are Buttons.
            /// </summary>
            public InputAction VirtualStick => Action();
            public InputAction VirtualCameraStick => Action();
            public InputAction VirtualLMB => Action();
            public InputAction VirtualRMB => Action();
            public InputAction VirtualMMB => Action();
            /// <summary>
            /// The triggers are Button actions, so their performed callback follows a press past
            /// the press point rather than each change of depth.
            /// </summary>
            public InputAction VirtualZoomIn => Action();
            public InputAction VirtualZoomOut => Action();
        }
    }
}
