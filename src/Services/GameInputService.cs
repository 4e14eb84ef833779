/*
 * Turns the mouse position into map coordinates every frame and tracks which map object is hovered
 * and which is picked. An update subscription casts a camera ray onto the ground plane, clamps the
 * hit into the map bounds, floors it to a grid cell, looks up the object there, then handles pick
 * and cancel input. While an object holds focus through ObjectFocused, hover is pinned to it until
 * ObjectUnfocused releases it a frame later. Input is locked during loading and released by a
 * loading callback.
 */
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.Characters;
using UnityEngine;
using UniRx;
using Rendania.Model.State;

namespace Rendania.Services
{
    public class GameInputService : GameService, IGameInputService
    {
        public ReactiveProperty<Vector3> PointerPosition { get; } = new();
        public ReactiveProperty<Vector3> PointerRoundedPosition { get; } = new();
        public ReactiveProperty<IMapObject> MouseoverObject { get; } = new();
        public ReactiveProperty<IMapObject> PickedObject { get; } = new();

        /// <summary>
        /// Limits the actor raycast to the Characters layer.
        /// </summary>
        private int charactersLayer = LayerMask.GetMask("Characters");

        /// <summary>
        /// While set, the per-frame lookup stops overwriting MouseoverObject and skips click
        /// handling.
        /// </summary>
        private IMapObject currentFocus;

        protected override UniTask OnLoading()
        {
            PrepareForModes();
            LockInput();
            SetUpUpdate();
            return UniTask.CompletedTask;
        }

        private void PrepareForModes()
        {
            // Showing a building category unpicks the current object.
            Serviceable.GameBlackboardService.BuildingsCategoryShown
                .Subscribe(_ => Unpick())
                .AddTo(destroyDisposables);
        }

        private void LockInput()
        {
            // Input stays locked until the game services run the loading callback registered
            // below.
            Serviceable.InputService.LockInput(this);

            Serviceable.GameServices.AddLoadingCallback(() =>
            {
                Serviceable.InputService.ReleaseInput(this);
            });
        }

        private void SetUpUpdate()
        {
            Serviceable.RXService.EveryUpdate()
                .Subscribe(_ => UpdateGamePointer())
                .AddTo(destroyDisposables);
        }

        private void UpdateGamePointer()
        {
            // Skips frames before map fields exist, since clamping reads their width and height.
            if (Serviceable.MapService.Fields == null) 
                return;

            if (!Application.isFocused)
                return;
                
            // Ground plane at y = 0 facing up; a ray that never reaches it returns false and the
            // frame does nothing.
            var plane = new Plane(Vector3.up, Vector3.zero);
            var ray = Serviceable.GameController.MainCamera.ScreenPointToRay(Serviceable.InputService.MousePosition);

            if (plane.Raycast(ray, out var distance))
            {
                var hitPoint = ray.GetPoint(distance);
                PointerPosition.Value = ClampPointerPosition(hitPoint);
                // The rounded position floors the raw hit, not the clamped one, so it can fall off
                // the map: a hit at x = -0.3 gives PointerPosition.x = 0 but rounded x = -1.
                PointerRoundedPosition.Value = new Vector3(Mathf.Floor(hitPoint.x), 0, Mathf.Floor(hitPoint.z));

                // Over UI the pointer positions still update, but hover and clicks are ignored.
                if (Serviceable.InputService.IsOverUI())
                {
                    return;
                }

                if (currentFocus != null)
                {
                    return;
                }

                var isoPos = CalculateIsoPosition(PointerRoundedPosition.Value);
                var mouseOverObject = GetMouseOverObject(isoPos);
                MouseoverObject.Value = mouseOverObject;

                if (Serviceable.InputService.IsWorldClicked(Serviceable.ClientPrefsService.PickMouseButton.Value))
                {
                    PickTarget();
                }

                if (Serviceable.InputService.WasCanceled())
                {
                    Unpick();
                }
            }
        }

        private Vector3 ClampPointerPosition(Vector3 hitPoint)
        {
            // On a map 64 fields wide, x is limited to 0..63, so a hit at 70.2 becomes 63.
            var x = Mathf.Clamp(hitPoint.x,
                0,
                Serviceable.MapService.Fields.width - 1
            );

            var z = Mathf.Clamp(hitPoint.z,
                0,
                Serviceable.MapService.Fields.height - 1
            );

            return new Vector3(x, 0, z);
        }

        private void PickTarget()
        {
            // A hovered object that can be picked wins; only otherwise is a character raycast
            // tried, and if neither hits, the current pick stays.
            if (ShouldBePicked())
            {
                Pick(MouseoverObject.Value);
                return;
            }

            var actor = RaycastForActor();

            if (actor)
            {
                Unpick();
                actor.Pick();
                return;
            }
        }

        private bool ShouldBePicked()
        {
            return MouseoverObject.Value != null && !MouseoverObject.Value.Destroyed && MouseoverObject.Value.CanBePicked();
        }

        private Actor RaycastForActor()
        {
            var ray = Serviceable
                .GameController
                .MainCamera
                .ScreenPointToRay(Serviceable.InputService.MousePosition);

            // Casts up to 50 units against the Characters layer, including trigger colliders.
            if (Physics.Raycast(ray, out var hit, 50f, charactersLayer, QueryTriggerInteraction.Collide))
            {
                // Yields null when the hit object has no Actor, which the caller's check treats as
                // no hit.
                return hit.transform.gameObject.GetComponent<Actor>();
            }
            
            return null;
        }

        public void Focus(IMapObject mapObject, bool pick = true)
        {
            if (pick)
            {
                Pick(mapObject);
            }

            Serviceable.GameBlackboardService.OnFocusRequested.OnNext(mapObject.Field);
        }

        public void Pick(IMapObject newPick)
        {
            // Unpick only notifies the old object; PickedObject keeps pointing to it until it is
            // overwritten here.
            Unpick();

            PickedObject.Value = newPick;
            // A null newPick clears the pick without calling Pick on anything.
            PickedObject.Value?.Pick();
        }

        private void Unpick()
        {
            // Destroyed objects are not told to unpick, but PickedObject is left unchanged.
            if (PickedObject.Value != null && !PickedObject.Value.Destroyed)
            {
                PickedObject.Value.Unpick();
            }
        }

        private Vector2Int CalculateIsoPosition(Vector3 position)
        {
            // The input is already floored, so this only converts it to integers, e.g. (12, 0, 7)
            // becomes (12, 7).
            return new Vector2Int(
                Mathf.FloorToInt(position.x),
                Mathf.FloorToInt(position.z)
            );
        }

        private IMapObject GetMouseOverObject(Vector2Int isoPos)
        {
            return Serviceable.MapService.GetObjectOn(isoPos);
        }

        public void ObjectFocused(IMapObject mapObject)
        {
            currentFocus = mapObject;
            MouseoverObject.Value = currentFocus;
        }

        public void ObjectUnfocused(IMapObject mapObject)
        {
            ObjectUnfocusedAsync(mapObject).Forget();
        }

        private async UniTask ObjectUnfocusedAsync(IMapObject mapObject)
        {
            // Waits a frame so a newer focus can take over first: if A is unfocused and B focused
            // in the same frame, the reference check fails and B stays.
            await UniTask.Yield();

            if(ReferenceEquals(mapObject, currentFocus))
            {
                currentFocus = null;
                MouseoverObject.Value = null;
            }
        }
    }
}
