/*
 * Moves, rotates and zooms the camera rig each frame from keyboard, screen-edge, mouse-drag and
 * gamepad input. Update reads the mouse position, then applies movement (or a glide toward a focus
 * target), zoom and rotation in that order, and clamps the rig to the map unless debug flying is
 * on. LateUpdate writes the rig position, rotator rotation and camera zoom into the camera state,
 * and SetUp restores them once the game is ready. All smoothing uses SmoothDamp with unscaled
 * delta time, so the camera keeps responding while game time is slowed or paused. Three lockables
 * let other code suspend movement, zoom or rotation separately.
 */
using Cinemachine;
using Rendania.Model;
using Rendania.Model.State;
using Rendania.Services.Input;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

namespace Rendania.View.Cameras
{
    public class CameraController : GameMB
    {
        #region debug
        [Header("Debug options")]
        public bool debugFlying;

        public bool controllerSupport;
        #endregion

        [Header("Movement Settings")]
        [SerializeField] float movementSmoothTime = 1f;
        [SerializeField] float movementSmoothDownTime = 1f;
        [SerializeField] float movementDragSmoothTime = 0.1f;
        [SerializeField] float movementDragSmoothDownTime = 0.2f;
        /// <summary>
        /// Speed cap for drag movement; keyboard and edge movement multiply it by the factor from
        /// GetMovementFactor.
        /// </summary>
        [SerializeField] float movementMaxVelocity = 80f;
        /// <summary>
        /// Turns the normalized per-frame input into the distance of the SmoothDamp target ahead of
        /// the rig.
        /// </summary>
        [SerializeField] float movementSeed = 80f;
        [SerializeField] float shiftSpeedFactor = 2f;
        /// <summary>
        /// Pixel width of the screen border where the pointer triggers edge scrolling; both
        /// EdgeInputDetected and ReadKeysMovement use it.
        /// </summary>
        public float ScreenEdgeBorderThickness = 5f;

        [Header("Movement Target Settings")]
        [SerializeField] float movementToTargetSmoothTime = 1f;
        [SerializeField] float movementToTargetMaxVelocity = 40f;

        [Header("Rotation settings")]
        [SerializeField] bool regularRotation = true;
        [SerializeField] float rotationSmoothTime = 1f;
        [SerializeField] float rotationSmoothDownTime = 1f;
        [SerializeField] float rotationMaxVelocity = 800f;
        [SerializeField] float rotationSpeed = 1100f;

        [Header("Zoom Settings")]
        [SerializeField] float zoomSmoothTime = 1f;
        [SerializeField] float zoomSmoothDownTime = 1f;
        [SerializeField] float zoomMaxVelocity = 80f;
        [SerializeField] float zoomSeed = 80f;
        [SerializeField] float gamepadZoomSensitivity = 0.5f;
        /// <summary>
        /// Range for the camera's local z: x is the farthest (most negative) value and y the
        /// nearest.
        /// </summary>
        [SerializeField] Vector2 zoomLimit = new Vector2(-20f, -8f);

        [Header("Preview")]
        public Vector3 movementVelocity;
        public Vector3 rotationVelocity;
        public Vector3 zoomVelocity;
        /// <summary>
        /// 0 at zoomLimit.x and 1 at zoomLimit.y, recomputed in ChangeZoom.
        /// </summary>
        public float zoomFactor;


        [Header("Refs")]
        
        [SerializeField] Transform rotator;
        /// <summary>
        /// Gives the direction frame for keyboard, edge and controller movement outside debug
        /// flying.
        /// </summary>
        [SerializeField] Transform rotationMarker;
        /// <summary>
        /// While this is non-null, UpdateMovement glides toward its position and ignores the other
        /// movement input.
        /// </summary>
        public Transform target;

        public ILockable MovementLock { get; } = new Lockable();
        public ILockable ZoomLock { get; } = new Lockable();
        public ILockable RotationLock { get; } = new Lockable();

        public Camera Camera => GameController.MainCamera;
        public CameraState State => StateService.Camera;
        public Transform CameraTransform => GameController.MainCamera.transform;
        public float debugFlyingRotationSpeed = 10f;
        public float stickRotationSpeed = 1f;

        public float controllerSensitivity = 1f;
        public float controllerZoomSensitivity = 1f;

        public Vector2 ZoomLimit
        {
            get => zoomLimit;
            set => zoomLimit = value;
        }


        /// <summary>
        /// Rebuilt every frame by ReadKeysMovement in the anchor's local space, then normalized.
        /// </summary>
        Vector3 movementInput;
        Vector3 rotationInput;
        /// <summary>
        /// Pointer position captured when the movement mouse button goes down; a drag moves the rig
        /// by the offset from this point.
        /// </summary>
        Vector3 dragOrigin;
        /// <summary>
        /// Only debug flying uses this, for frame-to-frame mouse deltas.
        /// </summary>
        Vector2 lastMousePosition;
        Vector2 mousePosition;

        CameraBoundsCalculator cameraBounds;

        private void Start()
        {
            // Update clamps with cameraBounds every frame whether or not SetUp has run, so it is
            // created here directly.
            cameraBounds = new CameraBoundsCalculator();
            CallWhenGameReady(SetUp);
        }

        void SetUp()
        {
            // A zero saved position counts as no saved state, which keeps the scene's initial
            // placement; otherwise rotation, position and zoom (camera local z) are restored.
            if (State.position == Vector3.zero) return;
            
            rotator.rotation = State.rotation;
            transform.position = State.position;
            Camera.transform.localPosition = new Vector3(
                Camera.transform.localPosition.x,
                Camera.transform.localPosition.y,
                State.zoom
            );
        }

        private void Update()
        {
            // Read before the focus check so mousePosition is current when focus returns.
            ReadMousePositon();

            if (!Application.isFocused) return;

            // With a gamepad, any open popup freezes all camera input, including the position
            // clamp.
            if (MB.IsGamepad && MB.PopupsService.AnyPopupActive())
                return;

            if (MB.IsDebugMode || Application.isEditor)
            {
                if (MB.InputService.GetKey(Key.F1))
                    MovementLock.SwitchLock(this, !MovementLock.IsLocked());
            }

            // The clamp runs after all three steps, so drag, target glide and keyboard movement
            // are all bounded.
            UpdateMovement();
            ManageZoom();
            ManageRotation();

            if (!debugFlying)
                transform.position = cameraBounds.ClampPosition(transform.position);
        }

        void ReadMousePositon() => mousePosition = MB.InputService.MousePosition;

        #region Rotation
        private void ManageRotation()
        {
            if (RotationLock.IsLocked()) return;

            if (debugFlying)
            {
                // If the previous position was off-screen the delta is zeroed, so a pointer coming
                // back into the window does not cause a jump.
                if (MB.InputService.GetMouseButtonRaw(0))
                {
                    Vector3 mouseDiff;
                    if (lastMousePosition.x >= 0 && lastMousePosition.y >= 0 &&
                        lastMousePosition.x <= Screen.width && lastMousePosition.y <= Screen.height)
                        mouseDiff = mousePosition - lastMousePosition;
                    else
                        mouseDiff = Vector3.zero;

                    // Horizontal mouse movement yaws around up and vertical movement pitches
                    // around left.
                    Vector3 rotationFactor = Vector3.up * Time.unscaledDeltaTime * debugFlyingRotationSpeed * mouseDiff.x;
                    rotationFactor += Vector3.left * Time.unscaledDeltaTime * debugFlyingRotationSpeed * mouseDiff.y;
                    Rotate(rotationFactor);
                }
                // Stored every frame, even with the button up, so the first held frame measures
                // from the previous frame.
                lastMousePosition = mousePosition;
            } 
            else if (regularRotation) 
            {
                ReadRegularRotation();
                UpdateRegularRotation();
            }

        }

        float GetPadRotationSpeed() => stickRotationSpeed * MB.ClientPrefsService.CameraRotationSensitivity.Value;

        void ReadRegularRotation()
        {
            // Order of priority: world drag with the rotation mouse button, then rotate-left, then
            // rotate-right. For a drag, last x 500 and current x 520 give diff -20, so yaw input
            // is -20 unless inversion flips it to +20. Keys give a fixed ±0.6.
            rotationInput = Vector3.zero;

            if (MB.InputService.IsWorldDragging(MB.ClientPrefsService.CameraRotationMouseButton.Value))
            {
                var diff = MB.InputService.PointerLastScreenPosition.Value.x - MB.InputService.PointerScreenPosition.Value.x;
                var sign = MB.ClientPrefsService.CameraRotationInversion.Value ? -diff : diff;
                rotationInput = new Vector3(0, sign, 0);
            } 
            else if(MB.InputService.IsTriggering(MB.InputConfig.CameraRotateLeft))
            {
                rotationInput = new Vector3(0, 0.6f, 0);
            }
            else if (MB.InputService.IsTriggering(MB.InputConfig.CameraRotateRight))
            {
                rotationInput = new Vector3(0, -0.6f, 0);
            }
        }

        void UpdateRegularRotation()
        {
            // The target is recomputed ahead of the current angles each frame: key input 0.6 ×
            // speed 1100 × sensitivity 1 puts it 660 degrees ahead. This keeps the rotator turning
            // at up to rotationMaxVelocity while the key is held.
            var smoothTime = rotationInput.magnitude > 0.01f ? rotationSmoothTime : rotationSmoothDownTime;

            Vector3 rotationTarget = rotator.rotation.eulerAngles + rotationInput * GetRotationSpeed();
            
            rotator.rotation = Quaternion.Euler(
                Vector3.SmoothDamp(
                    rotator.rotation.eulerAngles,
                    rotationTarget,
                    ref rotationVelocity,
                    smoothTime,
                    GetMaxRotationVelocity(),
                    Time.unscaledDeltaTime
            ));

            // Listeners are notified only while yaw velocity exceeds 10, so the slow settling at
            // the end of a turn does not fire events.
            if (Mathf.Abs(rotationVelocity.y) > 10)
                GameBlackboardService.OnCameraRotated.OnNext(CameraTransform);
        }

        /// <summary>
        /// Both the speed and the velocity cap scale with the player's rotation sensitivity.
        /// </summary>
        float GetRotationSpeed() => rotationSpeed * MB.ClientPrefsService.CameraRotationSensitivity.Value;
        float GetMaxRotationVelocity() => rotationMaxVelocity * MB.ClientPrefsService.CameraRotationSensitivity.Value;

        #endregion

        #region Zoom
        void ManageZoom()
        {
            if (ZoomLock.IsLocked()) return;

            float change = GetZoomInput();
            if (MB.ClientPrefsService.CameraZoomInversion.Value) change *= -1;

            ChangeZoom(change);
        }

        /// <summary>
        /// A gamepad gives ±gamepadZoomSensitivity. The mouse uses the scroll delta only when the
        /// pointer is not over an EventSystem object, so scrolling over UI does not zoom.
        /// </summary>
        float GetZoomInput() => MB.InputService.IsGamepad.Value
                ? GetGamepadZoomInput() * gamepadZoomSensitivity
                : !EventSystem.current.IsPointerOverGameObject()
                    ? MB.InputService.GetMouseScrollDelta()
                    : 0;

        float GetGamepadZoomInput()
        {
            // If both zoom inputs are held, zoom in wins.
            if (MB.InputService.IsTriggering(MB.InputService.Config.UI.VirtualZoomIn))
                return 1;
            
            if (MB.InputService.IsTriggering(MB.InputService.Config.UI.VirtualZoomOut))
                return -1;

            return 0;
        }

        public void ChangeZoom(float change)
        {
            // Also runs with zero change, so the zoom velocity decays using zoomSmoothDownTime.
            var smoothTime = Mathf.Abs(change) > 0.01f ? zoomSmoothTime : zoomSmoothDownTime;

            // Example: local z -14, change 0.5 and seed 80 give target 26. SmoothDamp moves toward
            // it at up to zoomMaxVelocity, and the clamp below stops the result at -8.
            var zoomTarget = Camera.transform.localPosition.z + change * zoomSeed;

            var result = Vector3.SmoothDamp(
                    Camera.transform.localPosition,
                    new Vector3(0, 0, zoomTarget),
                    ref zoomVelocity,
                    smoothTime,
                    zoomMaxVelocity,
                    Time.unscaledDeltaTime).z;

            result = Mathf.Clamp(result, zoomLimit.x, zoomLimit.y);

            Camera.transform.localPosition = new Vector3(
                Camera.transform.localPosition.x,
                Camera.transform.localPosition.y,
                result
            );

            // Example: result -14 with limits (-20, -8) gives 6 / 12 = 0.5.
            zoomFactor = (result - zoomLimit.x) / (zoomLimit.y - zoomLimit.x);
        }
        #endregion


        /// <summary>
        /// Rotates in local space, then zeroes roll so the debug camera never tilts sideways. Every
        /// call fires the rotation event.
        /// </summary>
        private void Rotate(Vector3 rotation)
        {
            rotator.Rotate(rotation, Space.Self);
            rotation = rotator.rotation.eulerAngles;
            rotation.z = 0;
            rotator.rotation = Quaternion.Euler(rotation);
            GameBlackboardService.OnCameraRotated.OnNext(CameraTransform);
        }

        private void LateUpdate()
        {
            // Runs after every Update, so the state holds the final position of the frame; nothing
            // is saved until services are loaded.
            if (GameServices.Loaded)
            {
                State.position = transform.position;
                State.rotation = rotator.rotation;
                State.zoom = Camera.transform.localPosition.z;
            }
        }


        void UpdateMovement()
        {
            var keysMovementDetected = KeysInputDetected();
            var edgeMovementDetected = EdgeInputDetected();

            // Movement keys, edge scrolling, holding the movement mouse button (part of
            // KeysInputDetected) or a cancel clears the focus target.
            if (keysMovementDetected || edgeMovementDetected || MB.InputService.WasCanceled())
                target = null;

            // The glide to the target does not check MovementLock, so focusing still moves a
            // locked camera.
            if (target != null)
            {
                transform.position = Vector3.SmoothDamp(
                    transform.position,
                    target.position,
                    ref movementVelocity,
                    movementToTargetSmoothTime,
                    movementToTargetMaxVelocity,
                    Time.unscaledDeltaTime
                );
                return;
            }

            if (MovementLock.IsLocked()) return;

            movementInput = Vector3.zero;
            ReadKeysMovement();
            // Normalizing gives the vector length 1 whenever any direction is set, so diagonals
            // are no faster; a zero vector stays zero.
            movementInput.Normalize();
            // Runs even with zero input so movementVelocity decays with movementSmoothDownTime.
            Move(GetRotationAnchor(), GetMovementFactor(keysMovementDetected));
            UpdateDragMovement();
            UpdateControllerMovement();
        }

        void UpdateDragMovement()
        {
            if (MB.InputService.IsWorldMouseDown(MB.ClientPrefsService.CameraMovementMouseButton.Value))
                dragOrigin = GameInputService.PointerPosition.Value;

            if (MB.InputService.IsWorldDragging(MB.ClientPrefsService.CameraMovementMouseButton.Value))
                ReadDragMovement();
        }

        void ReadDragMovement()
        {
            // The local target is separate from the focus field and does not change focus. The rig
            // is aimed at its own position plus the pointer's offset back to dragOrigin.
            var diff = transform.TransformDirection(dragOrigin - GameInputService.PointerPosition.Value);
            var target = transform.position + diff;

            var smoothTime = diff.magnitude > 0.01f ? movementDragSmoothTime : movementDragSmoothDownTime;

            transform.position = Vector3.SmoothDamp(
                transform.position,
                target,
                ref movementVelocity,
                smoothTime,
                movementMaxVelocity,
                Time.unscaledDeltaTime
            );
        }

        void UpdateControllerMovement()
        {
            if (!controllerSupport) return;

            if (!debugFlying)
            {
                // Outside debug flying the rig translates in rotationMarker's frame; in debug
                // flying the camera moves in its own space.
                transform.Translate(GetControllerInput() * controllerSensitivity, rotationMarker);
            }
            else
            {
                CameraTransform.Translate(GetControllerInput() * controllerSensitivity, Space.Self);
            }
        }

        Transform GetRotationAnchor() => debugFlying ? rotator : rotationMarker;

        float GetMovementFactor(bool keyboard)
        {
            // Example: keyboard sensitivity 1.5 with sprint held and shiftSpeedFactor 2 gives 3.
            // This scales both the target distance and the speed cap in Move.
            var result = keyboard
                ? MB.ClientPrefsService.CameraKeyboardSensitivity.Value
                : MB.ClientPrefsService.CameraMouseSensitivity.Value;

            if (MB.InputService.IsTriggering(MB.InputConfig.CameraSprint))
                result *= shiftSpeedFactor;

            return result;
        }

        void Move(Transform rotationAnchor, float factor)
        {
            var diff = rotationAnchor.TransformDirection(movementInput);
            // Example: input (0,0,1), factor 1 and seed 80 put the target 80 units ahead along the
            // anchor's forward; the speed cap is 80 × factor.
            var target = transform.position + diff * movementSeed * factor;

            var smoothTime = diff.magnitude > 0.01f ? movementSmoothTime : movementSmoothDownTime;

            transform.position = Vector3.SmoothDamp(
                transform.position,
                target,
                ref movementVelocity,
                smoothTime,
                movementMaxVelocity * factor,
                Time.unscaledDeltaTime
            );
        }

        bool EdgeInputDetected()
        {
            if (!EdgeScrollingEnabled()) return false;

            // With border 5 and height 1080, y >= 1075 or y <= 5 counts as edge input; width works
            // the same for x.
            return mousePosition.y >= Screen.height - ScreenEdgeBorderThickness
                || mousePosition.y <= ScreenEdgeBorderThickness
                || mousePosition.x <= ScreenEdgeBorderThickness
                || mousePosition.x >= Screen.width - ScreenEdgeBorderThickness;
        }

        bool EdgeScrollingEnabled() => MB.ClientPrefsService.CameraEdgeScrolling.Value && !MB.InputService.IsGamepad.Value;

        bool KeysInputDetected() =>
            MB.InputService.IsWorldMouse(MB.ClientPrefsService.CameraMovementMouseButton.Value)
                || MB.InputService.IsTriggering(MB.InputConfig.CameraForward)
                || MB.InputService.IsTriggering(MB.InputConfig.CameraBackward)
                || MB.InputService.IsTriggering(MB.InputConfig.CameraLeft)
                || MB.InputService.IsTriggering(MB.InputConfig.CameraRight);

        void ReadKeysMovement()
        {
            var pos = mousePosition;
            var width = Screen.width;
            var height = Screen.height;

            // With the window unfocused, or the pointer outside it while
            // PanCameraOutsideMainScreen is off, input stays zero. Opposite directions held
            // together cancel out.
            if (!IsInFocus(pos, width, height)) return;

            if (MB.InputService.IsTriggering(MB.InputConfig.CameraForward) || EdgeScrollingEnabled() && pos.y >= height - ScreenEdgeBorderThickness)
                movementInput += Vector3.forward * Time.unscaledDeltaTime;

            if (MB.InputService.IsTriggering(MB.InputConfig.CameraBackward) || EdgeScrollingEnabled() && pos.y <= ScreenEdgeBorderThickness)
                movementInput -= Vector3.forward * Time.unscaledDeltaTime;

            if (MB.InputService.IsTriggering(MB.InputConfig.CameraLeft) || EdgeScrollingEnabled() && pos.x <= ScreenEdgeBorderThickness)
                movementInput += Vector3.left * Time.unscaledDeltaTime;

            if (MB.InputService.IsTriggering(MB.InputConfig.CameraRight) || EdgeScrollingEnabled() && pos.x >= width - ScreenEdgeBorderThickness)
                movementInput += Vector3.right * Time.unscaledDeltaTime;
        }

        bool IsInFocus(Vector3 pos, int width, int height)
        {
            if (!Application.isFocused) return false;

            return MB.ClientPrefsService.PanCameraOutsideMainScreen.Value || IsPointerInsideGameWindow(pos, width, height);
        }

        bool IsPointerInsideGameWindow(Vector3 pos, int width, int height) =>
            pos.x >= 0 && pos.y >= 0 && pos.x < width && pos.y < height;

        #region Input for movement debug
        Vector3 GetControllerInput() => Vector3.zero;
        #endregion
    }
}
