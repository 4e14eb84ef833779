/*
 * Plays the order-started and order-completed sound effects whenever the orders service reports
 * those events. The subscriptions end with this object through AddTo.
 */
using Rendania.Model.Orders;
using UniRx;
using UnityEngine;

namespace Rendania.Orders.Controllers {
public class OrdersController : GameMB {

    void Start() {
        GameMB.OrdersService.OnOrderStarted
            .Subscribe(_ => PlayOrderStartedSound())
            .AddTo(this);
        GameMB.OrdersService.OnOrderCompleted
            .Subscribe(_ => PlayCompletedSound())
            .AddTo(this);
    }

    private void PlayCompletedSound()
        => MB.SoundsManager.PlaySoundEffect(MB.Sounds.OrderCompleted);

    private void PlayOrderStartedSound()
        => MB.SoundsManager.PlaySoundEffect(MB.Sounds.OrderStarted);
}
}
