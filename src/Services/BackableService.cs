/*
 * Routes the cancel input to the most recently registered back handler on each update tick,
 * ignoring presses that come within the settings' cooldown of the last handled one. Handlers are
 * kept in registration order, and the whole list is emptied when scene loading starts.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Services.Input;
using Rendania.Services.UI;
using UniRx;
using UnityEngine;

namespace Rendania.Services
{
    public class BackableService : GameService, IBackableService
    {
        /// <summary>
        /// The last element is the one that receives back. Add allows duplicates, and Remove drops
        /// only the first matching entry.
        /// </summary>
        private readonly List<IBackable> list = new List<IBackable>();
        private float lastBackClick;

        protected override UniTask OnLoading()
        {
            Serviceable.RXService.EveryUpdate().Subscribe(CheckForBack).AddTo(destroyDisposables);
            Serviceable.Controller.OnSceneLoadingStarted.Subscribe(ClearBackables).AddTo(destroyDisposables);
            return base.OnLoading();
        }

        private void ClearBackables()
        {
            list.Clear();
        }

        public void Register(IBackable backable)
        {
            list.Add(backable);
        }

        public void Unregister(IBackable backable)
        {
            list.Remove(backable);
        }

        private void CheckForBack(long delta)
        {
            if (Serviceable.InputService.WasTriggered(Serviceable.InputConfig.Cancel) && !BackOnCoolDown()) BackPushed();
        }

        private bool BackOnCoolDown()
        {
            // Unscaled time keeps the cooldown running while the time scale is zero; e.g. with
            // lastBackClick 10 and a cooldown of 0.3, presses before 10.3 are ignored.
            return Time.unscaledTime < lastBackClick + Serviceable.Settings.backButtonCooldown;
        }

        private void BackPushed()
        {
            // With nothing registered, the press is dropped without restarting the cooldown.
            if (list.Count == 0) return;

            Log.Info($"Back consumed by {list.Last()}", null);
            lastBackClick = Time.unscaledTime;
            list.Last().Back();
        }
    }
}
