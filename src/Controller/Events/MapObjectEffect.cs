/*
 * Shows a timed effect at a map object: it moves to the object's Center, activates, waits duration
 * seconds, then deactivates. The wait is cancelled when the object is destroyed. A null target
 * only logs a warning.
 */
using UnityEngine;
using Cysharp.Threading.Tasks;

namespace Rendania.Controller.Events
{
    public class MapObjectEffect : GameMB
    {
        [SerializeField] private float duration = 1f;

        public async UniTask Spawn(IMapObject mapObject)
        {
            if (mapObject == null)
            {
                Log.Warning($"{this} will be ignored - target is no more!");
                return;
            }

            SetUpPosition(mapObject);

            SetActive(true);
            await Tasks.DelaySec(duration, GetDestroyToken());
            SetActive(false);
        }

        private void SetUpPosition(IMapObject mapObject)
        {
            transform.position = mapObject.Center;
        }
    }
}
