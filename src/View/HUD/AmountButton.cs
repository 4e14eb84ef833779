/*
 * Reports a fixed amount through a callback: a tap fires once on release, and holding longer than
 * timeToHold fires repeatedly from Update. Timing uses unscaled time, so pausing or slowing the
 * game does not change it. SetUp must supply the callback before any press.
 */
using System;
using Rendania.View.Cam;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rendania.View.HUD {
  public class AmountButton : MB, IPointerDownHandler, IPointerUpHandler {
    [SerializeField] int amount = 1;
    [Range(1, 60)]
    [SerializeField] float holdSpeed = 10;
    [SerializeField] float timeToHold = 1;

    Action<int> callback;
    float lastPointerDown;
    float lastExecutionTime;

    public void SetUp(Action<int> callback) {
      this.callback = callback;
    }

    public void OnPointerDown(PointerEventData eventData) {
      lastPointerDown = Time.unscaledTime;
    }

    public void OnPointerUp(PointerEventData eventData) {
      if (!IsHolding())
        Execute();
      lastPointerDown = 0;
      PlayRegularClickSound();
    }

    void Execute() {
      callback.Invoke(amount);
      lastExecutionTime = Time.unscaledTime;
    }

    void Update() {
      if (!IsHolding())
        return;
      // With holdSpeed 10, executions during a hold are at least 0.1 s apart.
      if (Time.unscaledTime > lastExecutionTime + 1 / holdSpeed)
        Execute();
    }

    bool IsHolding() {
      // Zero marks that no press is in progress.
      if (Mathf.Approximately(lastPointerDown, 0f))
        return false;

      return Time.unscaledTime > lastPointerDown + timeToHold;
    }

    void OnEnable() {
      lastPointerDown = 0;
      lastExecutionTime = 0;
    }
  }
}
