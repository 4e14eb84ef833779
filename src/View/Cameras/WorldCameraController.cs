/*
 * Moves a camera rig over the world map from keys, screen-edge scrolling and mouse dragging, and
 * zooms the child camera along its local z from the scroll wheel or gamepad. Update bails out when
 * the window is unfocused or a gamepad user has a popup open; otherwise it runs movement and then
 * zoom, each skipped while its lock is held. Both ease with SmoothDamp on unscaled time, so they
 * keep working when time scale is zero, and the rig is clamped to bounds rebuilt from field
 * positions. ZoomIn saves the view and holds both locks, and ZoomOut restores that view and
 * releases them.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Rendania.WorldMap;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Rendania.View.Cameras
{
    public class WorldCameraController : WorldMB
    {
        /// <summary>
        /// Each lock is checked once per frame; ZoomIn takes both with this component as owner, and
        /// only ZoomOut's completion releases them.
        /// </summary>
        public ILockable MovementLock { get; } = new Lockable();
        public ILockable ZoomLock { get; } = new Lockable();

        [Header("Debug options")]
        public bool debugFlying;
        public bool controllerSupport;


        [Header("Bounds")]
        [SerializeField] Rect bounds;

        [Header("Movement Settings")]
        [SerializeField] float movementSmoothTime = 1.0f;
        [SerializeField] float movementSmoothDownTime = 1.0f;
        [SerializeField] float movementDragSmoothTime = 0.1f;
        [SerializeField] float movementDragSmoothDownTime = 0.2f;
        [SerializeField] float movementMaxVelocity = 80;
        [SerializeField] float movementSeed = 80;
        [SerializeField] float shiftSpeedFactor = 2f;

        [Header("Zoom Settings")]
        [SerializeField] float zoomSmoothTime = 1.0f;
        [SerializeField] float zoomSmoothDownTime = 1.0f;
        [SerializeField] float zoomMaxVelocity = 80;
        [SerializeField] float zoomSeed = 80;
        /// <summary>
        /// This is the allowed range of camera local z, and zoomFactor maps x to 0 and y to 1.
        /// </summary>
        [SerializeField] Vector2 zoomLimit = new Vector2(-20, -8);
        public float debugFlyingRotationSpeed = 10f;
        public float stickRotationSpeed = 1;
        public float controllerSensitivity = 1f;

        [Header("Preview")]
        public Vector3 movementVelocity;
        public Vector3 zoomVelocity;
        public float zoomFactor;
        public Transform target;

        Vector3 movementInput;
        /// <summary>
        /// ZoomIn saves the rig position and the camera z here for ZoomOut to return to.
        /// </summary>
        Vector3 lastZoomMainPos;
        Vector3 dragOrigin;
        Vector2 mousePosition;

        float lastZoomCameraZPos;
        /// <summary>
        /// This is the camera local z captured at Start, and ZoomIn uses it as its target depth.
        /// </summary>
        float initialCameraZPos;

        [Header("Field Zoom")]
        [SerializeField] float zoomSpeed = 1;
        [SerializeField] float zoomOutSpeed = 1;
        [SerializeField] Ease zoomEase = Ease.OutBack;
        [SerializeField] Ease zoomOutEase = Ease.InBack;

        public float ScreenEdgeBorderThickness = 5;

        public Camera Camera => WorldController.MainCamera;

        void Start()
        {
            CachePosition();
            CallWhenMapReady(SetUp);
        }

        void CachePosition()
        {
            initialCameraZPos = Camera.transform.localPosition.z;
        }

        void SetUp()
        {
            // Bounds are computed immediately and then recomputed on each map loading callback and
            // on each CycleEnded phase.
            SetUpBounds();
            PrepareForEvents();

            RecalculateBounds();
        }

        /// <summary>
        /// Before everything, set up bounds as 1st thing
        /// </summary>
        void SetUpBounds()
        {
            WorldMapService.AddLoadingCallback(RecalculateBounds);
        }

        void PrepareForEvents()
        {
            WorldBlackboardService.OnCycleEndPhase
                                  .Where((CycleEndPhase phase) => phase == CycleEndPhase.CycleEnded)
                                  .Subscribe(_ => RecalculateBounds())
                                  .AddTo(this);
        }

        void Update()
        {
            // The mouse is read before the early returns, so mousePosition stays current even on
            // frames that skip movement.
            ReadMousePositon();

            if (!Application.isFocused)
                return;
            if (MB.IsGamepad && MB.PopupsService.AnyPopupActive())
                return;
            // F1 toggles the movement lock only in development builds and in the editor.
            if (Debug.isDebugBuild || Application.isEditor)
            {
                if (MB.InputService.GetKey(Key.F1))
                {
                    MovementLock.SwitchLock(this, !MovementLock.IsLocked());
                }
            }

            UpdateMovement();
            ManageZoom();
        }

        void ReadMousePositon()
        {
            mousePosition = MB.InputService.MousePosition;
        }

        void RecalculateBounds()
        {
            // x and y take the smallest field x and y, while width and height hold the largest
            // field x and y, which KeepInBounds uses as upper clamp limits. For example, fields
            // spanning x 10 to 90 clamp the rig's x to [10, 90].
            bounds.x = WorldMapService.FieldsMap.Values
                                      .MinBy(f => f.transform.position.x)
                                      .transform.position.x;
            bounds.y = WorldMapService.FieldsMap.Values
                                      .MinBy(f => f.transform.position.y)
                                      .transform.position.y;
            bounds.width = WorldMapService.FieldsMap.Values
                                          .MaxBy(f => f.transform.position.x)
                                          .transform.position.x;
            bounds.height = WorldMapService.FieldsMap.Values
                                           .MaxBy(f => f.transform.position.y)
                                           .transform.position.y;
        }

        void KeepInBounds()
        {
            transform.position = new Vector3(
                Mathf.Clamp(transform.position.x, bounds.x, bounds.width),
                Mathf.Clamp(transform.position.y, bounds.y, bounds.height),
                transform.position.z);
        }

        void UpdateMovement()
        {
            if (MovementLock.IsLocked())
                return;

            // movementInput is rebuilt every frame. Normalizing cancels the shared
            // unscaledDeltaTime factor, so up plus right becomes about (0.71, 0.71).
            movementInput = Vector3.zero;
            ReadKeysMovement();
            movementInput.Normalize();
            // Move still runs with no input, so SmoothDamp can brake the leftover velocity.
            Move(transform, GetMovementFactor(KeysInputDetected()));
            UpdateDragMovement();
            // The clamp is applied after both key and drag movement.
            KeepInBounds();
        }

        void UpdateDragMovement()
        {
            //drag
            if (MB.InputService.IsWorldMouseDown(MB.ClientPrefsService.CameraMovementMouseButton.Value))
                dragOrigin = WorldInputService.PointerPosition.Value;
            // dragOrigin is set on the press frame just above, so a drag always measures from
            // where the button went down.
            if (MB.InputService.IsWorldDragging(MB.ClientPrefsService.CameraMovementMouseButton.Value))
                ReadDragMovement();
        }

        void ReadDragMovement()
        {
            // This is the offset from the current pointer back to the drag start, rotated by the
            // rig; moving the pointer right yields a leftward offset.
            var screenMovementVector =
                transform.TransformDirection(dragOrigin - WorldInputService.PointerPosition.Value);

            // final destination
            Vector3 finalPos = transform.position + screenMovementVector;

            //slowly move to destination 
            float dynamicTime = screenMovementVector.magnitude > 0.01f
                ? movementDragSmoothTime
                : movementDragSmoothDownTime;
            // This shares movementVelocity with Move, so key and drag motion blend into one
            // velocity, and the drag uses the shorter drag smooth times.
            transform.position = Vector3.SmoothDamp(
                transform.position,
                finalPos,
                ref movementVelocity,
                dynamicTime,
                movementMaxVelocity,
                Time.unscaledDeltaTime);
        }

        float GetMovementFactor(bool keyboard)
        {
            // Holding the world mouse button picks keyboard sensitivity because KeysInputDetected
            // includes it; with sensitivity 1 and shiftSpeedFactor 2, sprint gives a factor of 2.
            float factor = keyboard
                ? MB.ClientPrefsService.CameraKeyboardSensitivity.Value
                : MB.ClientPrefsService.CameraMouseSensitivity.Value;
            if (MB.InputService.IsTriggering(MB.InputConfig.CameraSprint))
                factor *= shiftSpeedFactor;
            return factor;
        }

        void Move(Transform rotationAnchor, float factor)
        {
            Vector3 screenMovementVector = rotationAnchor.TransformDirection(movementInput);

            // final destination
            Vector3 finalPos = transform.position + screenMovementVector * movementSeed * factor;

            //slowly move to destination 
            float dynamicTime = screenMovementVector.magnitude > 0.01f
                ? movementSmoothTime
                : movementSmoothDownTime;
            // factor scales both the target distance and the speed cap: with movementSeed 80 and
            // factor 2, a unit input aims 160 units ahead, capped at 160 per second. With no
            // input, finalPos is the current position and movementSmoothDownTime sets the braking.
            transform.position = Vector3.SmoothDamp(
                transform.position,
                finalPos,
                ref movementVelocity,
                dynamicTime,
                movementMaxVelocity * factor,
                Time.unscaledDeltaTime);
        }

        bool KeysInputDetected()
        {
            return MB.InputService.IsWorldMouse(MB.ClientPrefsService.CameraMovementMouseButton.Value)
                   || MB.InputService.IsTriggering(MB.InputConfig.CameraForward)
                   || MB.InputService.IsTriggering(MB.InputConfig.CameraBackward)
                   || MB.InputService.IsTriggering(MB.InputConfig.CameraLeft)
                   || MB.InputService.IsTriggering(MB.InputConfig.CameraRight);
        }

        void ReadKeysMovement()
        {
            //mouse position movement
            Vector2 mousePos = mousePosition;
            int screenWidth = Screen.width;
            int screenHeight = Screen.height;

            // With the pointer outside the window this returns before any key is checked, so
            // keyboard movement stops as well as edge scrolling.
            if (!IsInFocus(mousePos, screenWidth, screenHeight))
                return;

            // Each direction fires from its key or from the pointer lying within
            // ScreenEdgeBorderThickness of that edge; with height 1080 and thickness 5, y of 1075
            // or more scrolls forward. Opposite directions cancel.
            if (MB.InputService.IsTriggering(MB.InputConfig.CameraForward)
                || (EdgeScrollingEnabled()
                    && mousePos.y >= screenHeight - ScreenEdgeBorderThickness))
            {
                // Forward maps to local up, so the rig moves in its x-y plane.
                movementInput += Vector3.up * Time.unscaledDeltaTime;
            }

            if (MB.InputService.IsTriggering(MB.InputConfig.CameraBackward)
                || (EdgeScrollingEnabled()
                    && mousePos.y <= ScreenEdgeBorderThickness))
            {
                movementInput -= Vector3.up * Time.unscaledDeltaTime;
            }

            if (MB.InputService.IsTriggering(MB.InputConfig.CameraLeft)
                || (EdgeScrollingEnabled()
                    && mousePos.x <= ScreenEdgeBorderThickness))
            {
                movementInput += Vector3.left * Time.unscaledDeltaTime;
            }

            if (MB.InputService.IsTriggering(MB.InputConfig.CameraRight)
                || (EdgeScrollingEnabled()
                    && mousePos.x >= screenWidth - ScreenEdgeBorderThickness))
            {
                movementInput += Vector3.right * Time.unscaledDeltaTime;
            }
        }

        bool IsInFocus(Vector3 pos, int width, int height)
        {
            // The range is half-open: x equal to width already counts as outside.
            return Application.isFocused
                   && pos.x >= 0
                   && pos.y >= 0
                   && pos.x < width
                   && pos.y < height;
        }

        void ManageZoom()
        {
            if (ZoomLock.IsLocked())
                return;

            var input = GetZoomInput();
            // Inversion only flips the sign, and ChangeZoom still runs on zero input, so the zoom
            // eases to a stop.
            if (MB.ClientPrefsService.CameraZoomInversion.Value)
                input *= -1;
            ChangeZoom(input);
        }

        float GetZoomInput()
        {
            if (MB.InputService.IsGamepad.Value)
                return GetGamepadZoomInput();

            // Scroll is ignored while the pointer is over a UI object, so scrolling a panel does
            // not zoom.
            return EventSystem.current.IsPointerOverGameObject() ? 0 : MB.InputService.GetMouseScrollDelta();
        }

        float GetGamepadZoomInput()
        {
            // Zoom in wins if both virtual buttons are held.
            if (MB.InputService.IsTriggering(MB.InputService.Config.UI.VirtualZoomIn))
                return 1;
            return MB.InputService.IsTriggering(MB.InputService.Config.UI.VirtualZoomOut) ? -1 : 0;
        }

        void ChangeZoom(float change)
        {
            float dynamicTime = Mathf.Abs(change) > 0.01f
                ? zoomSmoothTime
                : zoomSmoothDownTime;
            // Each unit of input aims zoomSeed units further along local z, and only the z of the
            // SmoothDamp result is kept.
            float finalZ = Camera.transform.localPosition.z + change * zoomSeed;
            float z = Vector3.SmoothDamp(Camera.transform.localPosition,
                                         new Vector3(0, 0, finalZ),
                                         ref zoomVelocity,
                                         dynamicTime,
                                         zoomMaxVelocity,
                                         Time.unscaledDeltaTime).z;
            // Clamping after the damp keeps z in range even when the eased value overshoots.
            z = Mathf.Clamp(z, zoomLimit.x, zoomLimit.y);
            Camera.transform.localPosition = new Vector3(
                Camera.transform.localPosition.x,
                Camera.transform.localPosition.y,
                z);

            // With limits (-20, -8) and z = -14, zoomFactor = 6 / 12 = 0.5.
            zoomFactor = (z - zoomLimit.x) / (zoomLimit.y - zoomLimit.x);
        }

        public void ForceSetZoom(float factor)
        {
            // Clearing zoomVelocity stops leftover easing from pulling the camera off the forced
            // depth. zoomFactor updates only on the next ChangeZoom; factor 0.5 with limits (-20,
            // -8) sets z to -14.
            zoomVelocity = Vector3.zero;
            Camera.transform.localPosition = new Vector3(
                Camera.transform.localPosition.x,
                Camera.transform.localPosition.y,
                Mathf.Lerp(zoomLimit.x, zoomLimit.y, factor));
        }

        public async UniTask ZoomIn(Vector3 pos)
        {
            // The view is saved before locking. A ZoomOut without a prior ZoomIn would go to the
            // zero defaults.
            lastZoomMainPos = transform.position;
            lastZoomCameraZPos = Camera.transform.localPosition.z;
            Lock();
            // This depth tween is not awaited, but it shares the duration 1 / zoomSpeed with the
            // rig move; zoomSpeed 2 gives 0.5 s.
            Camera.transform.DOLocalMove(new Vector3(
                                                 Camera.transform.localPosition.x,
                                                 Camera.transform.localPosition.y,
                                                 initialCameraZPos),
                                         1 / zoomSpeed)
                  .SetEase(zoomEase);
            await transform.DOMove(pos, 1 / zoomSpeed)
                           .SetEase(zoomEase)
                           .AsyncWaitForCompletion()
                           .AsUniTask();
        }

        public async UniTask ZoomOut()
        {
            Camera.transform.DOLocalMove(new Vector3(
                                                 Camera.transform.localPosition.x,
                                                 Camera.transform.localPosition.y,
                                                 lastZoomCameraZPos),
                                         1 / zoomOutSpeed)
                  .SetEase(zoomOutEase);
            // Locks are released only when the rig tween completes, so user movement and zoom stay
            // off for the whole return.
            await transform.DOMove(lastZoomMainPos, 1 / zoomOutSpeed)
                           .SetEase(zoomOutEase)
                           .OnComplete(Release)
                           .AsyncWaitForCompletion()
                           .AsUniTask();
        }

        void Lock()
        {
            MovementLock.Lock(this);
            ZoomLock.Lock(this);
        }

        void Release()
        {
            MovementLock.Release(this);
            ZoomLock.Release(this);
        }

        public async UniTask MoveTo(Vector3 target, Ease ease, float duration)
        {
            // Unlike ZoomIn this takes no locks, and the await is cancelled through
            // GetDestroyToken.
            await transform.DOMove(target, duration)
                           .SetEase(ease)
                           .AsyncWaitForCompletion()
                           .AsUniTask()
                           .AttachExternalCancellation(GetDestroyToken());
        }

        /// <summary>
        /// Edge scrolling needs the client preference on and applies only to mouse users.
        /// </summary>
        bool EdgeScrollingEnabled() => MB.ClientPrefsService.CameraEdgeScrolling.Value
                                       && !MB.InputService.IsGamepad.Value
                                       ;
    }
}
