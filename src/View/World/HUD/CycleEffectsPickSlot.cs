/*
 * One choosable entry of the pick popup. SetUp fills the embedded effect slot and the name, hides
 * the particle and starts a pop-in whose delay grows with the slot's index. A particle burst and a
 * sound follow shortly after each slot's scale tween starts. Clicking passes the model to the
 * popup's pick callback.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Rendania.Model.Meta;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.World.HUD {
    public class CycleEffectsPickSlot : WorldMB {

        [SerializeField] CycleEffectSlot effectSlot;
        [SerializeField] Button button;
        [SerializeField] TMP_Text nameText;
        [SerializeField] ParticleSystem particle;

        [Header("Anim")]
        [SerializeField] float initialDelay = .3f;
        /// <summary>
        /// Extra delay per index, which staggers the slots one after another.
        /// </summary>
        [SerializeField] float delay = .3f;
        /// <summary>
        /// How long after the slot's scale tween begins the particle burst starts.
        /// </summary>
        [SerializeField] float effectDelay = .1f;
        [SerializeField] float showSpeed = 1;
        [SerializeField] Ease easing = Ease.OutBack;

        CycleEffectModel model;
        int index;
        Action<CycleEffectModel> pickCallback;

        void Start() {
            button.onClick.AddListener(OnClick);
        }

        public void SetUp(CycleEffectModel model, int index, Action<CycleEffectModel> pickCallback) {
            this.model = model;
            this.index = index;
            this.pickCallback = pickCallback;

            SetUpSlot();
            SetUpTexts();
            // Hiding first keeps a reused slot from showing its old particle before the new delay
            // runs out.
            HideEffect();

            Animate(index);
        }

        void SetUpSlot() {
            effectSlot.SetUp(model);
        }

        void SetUpTexts() {
            nameText.SetText(model.DisplayName);
        }

        void OnClick() {
            pickCallback(model);
        }

        void Animate(int index) {
            transform.localScale = Vector3.zero;

            // With the defaults, index 2 starts scaling at 0.3 + 2 × 0.3 = 0.9 seconds and takes 1
            // / showSpeed = 1 second.
            transform.DOScale(1, 1 / showSpeed)
                .SetDelay(initialDelay + index * delay)
                .SetEase(easing);

            ShowEffectAsync(index).Forget();
        }

        async UniTaskVoid ShowEffectAsync(int index) {
            // Uses the same start time plus effectDelay, so index 2 bursts at 1.0 seconds; the
            // destroy token stops a pending burst if the slot is destroyed.
            await Tasks.DelaySec(initialDelay + index * delay + effectDelay, GetDestroyToken(), DOTween.defaultTimeScaleIndependent);
            ShowEffect();
        }

        void ShowEffect() {
            particle.SetActive(true);
            // Clearing leftover particles before playing starts the burst from empty.
            particle.Clear();
            particle.Play();

            MB.SoundsManager.PlaySoundEffect(Sounds.SeasonRewardsPopupSlot);
        }

        void HideEffect() {
            particle.SetActive(false);
        }

        #region Editor

        void EditorSetUp() {
            this.EnsureComponent(effectSlot, out effectSlot);
            this.EnsureComponent(button, out button, "Button");
            this.EnsureComponent(particle, out particle, "Particle");
            this.EnsureComponent(nameText, out nameText, "BG2/Header");
        }

        #endregion
    }
}
