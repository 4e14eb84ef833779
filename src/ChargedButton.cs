/*
 * Hold-to-confirm button. A left press records the unscaled time, and Update fills the progress
 * bar with the elapsed fraction of chargingTime. Once that time passes, it stops charging, plays
 * the optional final sound and emits OnCharged. Releasing the left button earlier cancels and
 * empties the bar. lastDown doubles as the state flag: any value at or below zero means idle.
 */
using Rendania.Model.Sound;
using Rendania.Services;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;
using UnityEngine.Assertions;
using UnityEngine.Events;

namespace Rendania
{
    public class ChargedButton : Selectable, IGameObject
    {
        [SerializeField]
        float chargingTime = 1;

        public UniRx.Subject<Unit> OnCharged { get; } = new UniRx.Subject<Unit>();

        [SerializeField] Image progressBar;

        [SerializeField, Header("Optional")] SoundRef chargingLoop;
        [SerializeField] SoundRef finalSound;

        float lastDown;
        bool isCharging;

        protected override void Start()
        {
            base.Start();

            progressBar.fillAmount = 0;
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);

            if (interactable == false)
                return;

            if (eventData.button == PointerEventData.InputButton.Left)
                StartCharging();
        }

        void StartCharging()
        {
            lastDown = Time.unscaledTime;
            isCharging = true;

            // ShouldStopSound is handed to the sounds manager with the loop and turns true once
            // charging stops.
            if (chargingLoop != null)
                this.GetSoundsManager().PlayLoopedSoundEffect(chargingLoop.GetNext(), ShouldStopSound);
        }

        bool ShouldStopSound()
        {
            return isCharging == false;
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);

            if (eventData.button == PointerEventData.InputButton.Left)
                StopCharging();
        }

        void Update()
        {
            // A lastDown of zero (its initial value) or -1 (after StopCharging) means no press is
            // in progress.
            if (lastDown <= 0)
                return;

            if (progressBar != null)
                progressBar.fillAmount = Mathf.Clamp01(GetChargingProgress());

            // Example with chargingTime 1 and a press at 10.0: at 10.5 the bar shows 0.5. The
            // first frame after 11.0 fires once, since StopCharging sets lastDown to -1.
            if (Time.unscaledTime > lastDown + chargingTime)
                OnFullyCharged();
        }

        void OnFullyCharged()
        {
            StopCharging();

            if (finalSound != null)
                this.GetSoundsManager().PlaySoundEffect(finalSound.GetNext());

            OnCharged.OnNext(Unit.Default);
        }

        void StopCharging()
        {
            lastDown = -1;
            progressBar.fillAmount = 0;
            isCharging = false;
        }

        float GetChargingProgress() => (Time.unscaledTime - lastDown) / chargingTime;
    }
}
