/*
 * Base for components that read world services and run periodic work through the world services'
 * loading callbacks. Each static accessor goes through WorldController.Instance on every read.
 * They therefore resolve to whatever instance is current at call time. SetUpUpdate and
 * SetUpSlowUpdate queue two callbacks: one runs the update once, and the other subscribes it to
 * per-frame or interval ticks.
 */
using System;
using Rendania.Controller;
using Rendania.Services;
using Rendania.Services.Narration;
using Rendania.Services.World;
using UniRx;
using UnityEngine;

namespace Rendania
{
    public class WorldMB : MB
    {
        /// <summary>
        /// Seconds between slow updates; subclasses may override it, and the default is 1.
        /// </summary>
        protected virtual float SlowUpdateInterval => 1f;

        protected static IWorldController WorldController => Rendania.Controller.WorldController.Instance;
        protected static IWorldServices WorldServices => WorldController.WorldServices;

        protected static Services.World.IWorldMapService WorldMapService => WorldServices.WorldMapService;
        protected static IWorldBlackboardService WorldBlackboardService => WorldServices.WorldBlackboardService;
        protected static IWorldCalendarService WorldCalendarService => WorldServices.WorldCalendarService;
        protected static ICapitalService CapitalService => WorldServices.CapitalService;
        protected static Services.World.IWorldPathfindingService WorldPathfindingService => WorldServices.WorldPathfindingService;
        protected static IPoolService WorldPoolService => WorldServices.WorldPoolService;
        protected static Services.World.IWorldInputService WorldInputService => WorldServices.WorldInputService;
        protected static IWorldPollsService WorldPollsService => WorldServices.WorldPollsService;
        protected static IWorldEmbarkService WorldEmbarkService => WorldServices.WorldEmbarkService;
        protected static IWorldSealsService WorldSealsService => WorldServices.WorldSealsService;
        protected static ICycleEffectsService CycleEffectsService => WorldServices.CycleEffectsService;
        protected static ICyclePerksService CyclePerksService => WorldServices.CyclePerksService;
        protected static IWorldAnalyticsService WorldAnalyticsService => WorldServices.WorldAnalyticsService;
        protected static INarrationBlackboardService NarrationBlackboardService => WorldServices.NarrationBlackboardService;
        protected static INarrationService NarrationService => WorldServices.NarrationService;
        protected static IWorldTutorialService WorldTutorialService => WorldServices.WorldTutorialService;

        public void SetUpUpdate(Action updateMethod)
        {
            // Queued ahead of the subscription callback, so the method gets a direct call at load
            // in addition to the per-frame ticks.
            CallWhenMapReady(updateMethod);
            CallWhenMapReady(() =>
            {
                // Ticks are skipped while the component is destroyed, disabled or inactive.
                // AddTo(this) ends the subscription together with this component's GameObject.
                RXService
                    .EveryUpdate()
                    .Where(_ => !Destroyed && isActiveAndEnabled)
                    .Subscribe(updateMethod)
                    .AddTo(this);
            });
        }

        public void SetUpSlowUpdate(Action updateMethod, bool ignoreTimeScale = false)
        {
            CallWhenMapReady(updateMethod);
            CallWhenMapReady(() =>
            {
                // ignoreTimeScale is passed to the interval, and the same destroyed and enabled
                // filter applies.
                RXService
                    .Interval(SlowUpdateInterval, ignoreTimeScale)
                    .Where(_ => !Destroyed && isActiveAndEnabled)
                    .Subscribe(updateMethod)
                    .AddTo(this);
            });
        }

        public void CallWhenMapReady(Action callback) => WorldServices.AddLoadingCallback(callback);
    }
}
