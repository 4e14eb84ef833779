/*
 * Tracks the world-space point under the mouse each frame by casting a ray from the main camera
 * onto the z = 0 plane, and publishes it through PointerPosition.
 */
using Cysharp.Threading.Tasks;
using UniRx;
using UnityEngine;

namespace Rendania.Services.World
{
    public class WorldInputService : Service, IWorldInputService
    {
        public ReactiveProperty<Vector3> PointerPosition { get; } = new ReactiveProperty<Vector3>();


        protected override UniTask OnLoading()
        {
            // The per-frame subscription is registered as a loading callback rather than set up
            // during this service's own load.
            Serviceable.WorldServices.AddLoadingCallback(SetUpUpdate);
            return UniTask.CompletedTask;
        }

        private void SetUpUpdate()
        {
            Serviceable.RXService.EveryUpdate()
                .Subscribe(_ => UpdateGamePointer())
                .AddTo(destroyDisposables);
        }

        private void UpdateGamePointer()
        {
            // While the pointer is over UI, input is locked or the window is unfocused, the last
            // published position stays unchanged.
            if (Serviceable.InputService.IsOverUI()) return;
            if (Serviceable.InputService.IsLocked()) return;
            if (Application.isFocused == false) return;

            // The plane faces along +z through the origin; a ray parallel to it or pointing away
            // makes Raycast return false, and then the position is not updated.
            var plane = new Plane(Vector3.forward, Vector3.zero);

            var cam = Serviceable.WorldController.MainCamera;

            var ray = cam.ScreenPointToRay(Serviceable.InputService.MousePosition);
            if (plane.Raycast(ray, out var distance))
            {
                PointerPosition.Value = ray.GetPoint(distance);
            }
        }
    }
}
