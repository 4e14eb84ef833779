/*
 * Sets world-map states on the Corsair service. A default state holds while the component is
 * enabled, and a capital state holds between the capital's enable and close events. A blight state
 * runs from the cycle-end main animation until map generation is requested. A black state is set
 * blackScreenDelay seconds after the main animation starts and cleared blackScreenDuration seconds
 * later, with both waits tied to this object's destroy token.
 */
using Cysharp.Threading.Tasks;
using UniRx;
using UnityEngine;

namespace Rendania.Controller.Corsair
{
    public class CorsairWorldController : WorldMB
    {
        public string defaultState = "ATSM_Map";
        public string capitalState = "SDKL_EnvAutumn";
        public string blightState = "SDKL_Poison";
        public string blackState = "SDKL_StaticBlack";

        /// <summary>
        /// Both values are in seconds, measured from MainAnimationStarted for the delay and from
        /// the black state being set for the duration.
        /// </summary>
        [Header("Black Animation")]
        public float blackScreenDelay;
        public float blackScreenDuration;

        private void Start()
        {
            CallWhenMapReady(SetUp);
        }

        private void SetUp()
        {
            RestoreState();
            PrepareForEvents();
        }

        private void RestoreState()
        {
            MB.CorsairService.SetState(defaultState);
        }

        private void OnDisable()
        {
            // The default state is cleared only while MB.Controller exists.
            if (MB.Controller != null)
            {
                MB.CorsairService.ClearState(defaultState);
            }
        }

        private void PrepareForEvents()
        {
            WorldBlackboardService.OnCapitalEnabled
                .Subscribe(SetCapitalState).AddTo(this);

            WorldBlackboardService.OnCapitalClosed
                .Subscribe(ClearCapitalState).AddTo(this);

            WorldBlackboardService.OnCycleEndPhase
                .Where(phase => phase == CycleEndPhase.MainAnimationStarted)
                .Subscribe(SetBlightState).AddTo(this);

            WorldBlackboardService.OnCycleEndPhase
                .Where(phase => phase == CycleEndPhase.MapGenerationRequested)
                .Subscribe(ClearBlightState).AddTo(this);

            // A second, independent subscription to the same phase, so the blight state and the
            // black transition start from the same event.
            WorldBlackboardService.OnCycleEndPhase
                .Where(phase => phase == CycleEndPhase.MainAnimationStarted)
                .Subscribe(() => PrepareBlackTransition().Forget()).AddTo(this);
        }

        private void SetCapitalState()
        {
            MB.CorsairService.SetState(capitalState);
        }

        private void ClearCapitalState()
        {
            MB.CorsairService.ClearState(capitalState);
        }

        private void SetBlightState()
        {
            MB.CorsairService.SetState(blightState);
        }

        private void ClearBlightState()
        {
            MB.CorsairService.ClearState(blightState);
        }

        private async UniTask PrepareBlackTransition()
        {
            await Tasks.DelaySec(blackScreenDelay, GetDestroyToken(), true);
            MB.CorsairService.SetState(blackState);
            await Tasks.DelaySec(blackScreenDuration, GetDestroyToken(), true);
            MB.CorsairService.ClearState(blackState);
        }
    }
}
