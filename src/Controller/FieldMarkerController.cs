/*
 * Moves a sprite marker each frame to the map object under the pointer, sizes it to that object's
 * footprint and hides it over glade fields. The per-frame updates start only when the input
 * service runs its loading callback. The blackboard's pointer lock and release events toggle the
 * marker through the lockable base class.
 */
using Rendania.View;
using UniRx;
using UnityEngine;

namespace Rendania.Controller
{
    public class FieldMarkerController : LockableMB
    {
        [SerializeField] private SpriteRenderer sprite;
        void Start()
        {
            GameMB.GameInputService.AddLoadingCallback(SetUp);
            GameMB.GameBlackboardService.OnPointerLocked.Subscribe(Lock);
            GameMB.GameBlackboardService.OnPointerReleased.Subscribe(Release);
        }
        
        private void SetUp()
        {
            MB.RXService.EveryUpdate().Subscribe(d => UpdateMarker(GameMB.GameInputService.MouseoverObject.Value))
                .AddTo(this);
        }

        private void UpdateMarker(IMapObject mapObject)
        {
            // With nothing under the pointer, only the size resets to one tile. Position and
            // visibility keep the values from the last valid object.
            if (mapObject == null || mapObject.Destroyed)
            {
                SetSize(Vector2Int.one);
                return;
            }
                
            SetSize(mapObject.Size);
            transform.position = mapObject.Position;
            SetVisiable(mapObject);
        }

        private void SetVisiable(IMapObject mapObject)
        {
            // The sprite is hidden whenever the object's field belongs to a glade. Lock state is
            // applied separately in ValidateLock.
            sprite.enabled = !GameMB.GladesService.IsGlade(mapObject.Field);
        }


        private void SetSize(Vector2Int size)
        {
            sprite.size = size;
        }

        protected override void ValidateLock()
        {
            sprite.SetActive(!IsLocked());
        }
    }
}
