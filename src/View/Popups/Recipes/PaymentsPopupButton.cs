/*
 * Opens the payments popup through the blackboard and stays visible only while at least one
 * payment exists. An isShown flag blocks repeat requests until the popup's close event clears it.
 * An optional counter shows the payment count every frame.
 */
using System;
using Rendania.Model.Effects.Payment;
using Rendania.View.HUD;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.Popups.Recipes
{
  public class PaymentsPopupButton : GameMB
  {
    [SerializeField] Button button;
    [SerializeField] bool playShowAnim = true;

    [Header("Optional")]
    [SerializeField] CounterInt counter;

    bool isShown;

    protected override float SlowUpdateInterval => 1;

    void Start()
    {
      StartButton();
      PrepareForEvents();
      // Per-frame updates and the first visibility check wait until the game is ready.
      CallWhenGameReady(SetUp);
    }
    void SetUp()
    {
      SetUpUpdate(SelfUpdate);
      UpdateActivation();
    }
    void PrepareForEvents()
    {
      GameBlackboardService.PaymentsPopupClosed
        .Subscribe(_ => isShown = false)
        .AddTo(this);
      PaymentsService.OnPaymentsChanged.Subscribe(UpdateActivation)
        .AddTo(this);
    }
    void StartButton()
    {
      button.onClick.AddListener(ShowPopup);
    }

    void ShowPopup()
    {
      // Ignores clicks while the popup is open, so only one request is sent per opening.
      if (isShown)
        return;
      isShown = true;
      GameBlackboardService.PaymentsPopupRequested.OnNext(playShowAnim);
    }

    void SelfUpdate()
    {
      UpdateCounter();
    }

    void UpdateActivation()
    {
      SetActive(HasAnyPayments());
    }
    bool HasAnyPayments()
      => StateService.Effects.payments.Count > 0;

    void UpdateCounter()
    {
      if (counter == null)
        return;
      counter.Set(StateService.Effects.payments.Count);
    }

    void EditorSetUp()
    {
      this.EnsureComponent(button, out button);
      this.EnsureComponent(counter, out counter, "Icon/Counter/Text");
    }
  }
}
