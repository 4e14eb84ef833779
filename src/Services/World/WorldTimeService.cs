/*
 * Counts elapsed game time by adding the frame's deltaTime at the end of every frame. The total is
 * exposed as a reactive property that notifies subscribers on each change.
 */
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UniRx;

namespace Rendania.Services.World
{
    public class WorldTimeService : Service, IWorldTimeService
    {
        public ReactiveProperty<float> ElapsedTime { get; } = new ReactiveProperty<float>();

        protected override UniTask OnLoading()
        {
            Serviceable.RXService.EveryEndOfFrame().Subscribe(_ => UpdateTimes()).AddTo(destroyDisposables);
            return UniTask.CompletedTask;
        }

        private void UpdateTimes()
        {
            ElapsedTime.Value += Time.deltaTime;
        }
    }
}
