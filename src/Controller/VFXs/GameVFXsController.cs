/*
 * Plays pooled visual effects for blackboard events. A lightning effect plays at the requested
 * position, and a cyst-removed effect plays at a burned cyst's position. Each instance is taken
 * from the pool, placed and played, then returned after its own Duration.
 */
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.Model;
using Rendania.Model.State;
using Rendania.WorldMap;
using UniRx;
using UnityEngine;

namespace Rendania.Controller.VFXs
{
    public class GameVFXsController : GameMB
    {
        [SerializeField] private VFX lightningPrefab;
        [SerializeField] private VFX cystRemovedPrefab;

        private void Start()
        {
            CallWhenGameReady(SetUp);
        }

        private void SetUp()
        {
            PrepareForEvents();
        }

        private void PrepareForEvents()
        {
            GameBlackboardService.OnLightningVFXRequested.Subscribe(ShowLightning).AddTo(this);
            GameBlackboardService.OnBlightCystBurned.Subscribe(ShowCystBurned).AddTo(this);
        }

        private void ShowLightning(Vector3 position)
        {
            ShowLightningAsync(lightningPrefab, position).Forget();
        }

        private void ShowCystBurned(BlightCyst cyst)
        {
            ShowLightningAsync(cystRemovedPrefab, cyst.Position).Forget();
        }

        private async UniTask ShowLightningAsync(VFX prefab, Vector3 position)
        {
            // A prefab left unassigned shows nothing.
            if (prefab == null) return;
            var vfx = PoolService.Get(prefab, null, false);
            vfx.transform.position = position;
            vfx.Play();
            // Waits the effect's own Duration, which defaults to 2 seconds, before giving it back
            // to the pool.
            await Tasks.DelaySec(vfx.Duration, GetDestroyToken(), false);
            PoolService.Return(prefab, vfx);
        }
    }
}
