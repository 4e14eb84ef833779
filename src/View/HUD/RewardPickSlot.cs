/*
 * Shows one selectable reward option. SetUp stores the effect model, its position index and the
 * pick callback, fills in the slot, texts and ethereal marker, then staggers a scale-in and a
 * later particle burst by that index. A click passes the stored model to the callback. Update asks
 * CornerstonesService every frame whether that index can be picked.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Rendania.Model;
using TMPro;
using Cysharp.Threading.Tasks;

namespace Rendania.View.HUD
{
    public class RewardPickSlot : GameMB
    {
        [SerializeField, Header("Anim")] private float initialDelay = .3f;
        [SerializeField] private float delay = .3f;
        [SerializeField] private float effectDelay = .1f;
        [SerializeField] private float showSpeed = 1f;
        [SerializeField] private Ease easing = Ease.OutBack;

        [SerializeField] private EffectSlot effectSlot;
        [SerializeField] private Button button;
        [SerializeField] private TMP_Text desc;
        [SerializeField] private TMP_Text nameText;
        [SerializeField] private ParticleSystem particle;
        [SerializeField] private GameObject etherealMarker;

        private EffectModel model;
        private int index;
        private Action<EffectModel> pickCallback;

        private void Start()
        {
            button.onClick.AddListener(OnClick);
        }

        public void SetUp(EffectModel model, int index, Action<EffectModel> pickCallback)
        {
            this.model = model;
            this.index = index;
            // Invoked directly by OnClick, so SetUp has to run before the button can be clicked.
            this.pickCallback = pickCallback;
            SetUpSlot();
            SetUpTexts();
            SetUpMarkers();
            // The particle is hidden here so it only appears when ShowEffectAsync fires after the
            // stagger.
            HideEffect();
            Animate(index);
        }

        private void SetUpSlot() => effectSlot.SetUp(model);

        private void SetUpTexts()
        {
            desc.text = GetDescription();
            nameText.SetText(model.DisplayName);
        }

        /// <summary>
        /// Appends the footnote in parentheses only when IsNone reports one; a description "X" with
        /// footnote "Y" reads "X (Y)".
        /// </summary>
        private string GetDescription() => model.GetTooltipFootnote().IsNone()
            ? model.Description
            : $"{model.Description} ({model.GetTooltipFootnote()})";

        private void SetUpMarkers() => etherealMarker.SetActive(model.isEthereal);

        private void OnClick() => pickCallback(model);

        private void Animate(int index)
        {
            // The slot starts from zero scale and slot i grows after initialDelay + i × delay;
            // with the defaults, index 2 starts at 0.3 + 0.6 = 0.9 s and takes 1 / showSpeed = 1
            // s.
            transform.localScale = Vector3.zero;
            transform
                .DOScale(1f, 1f / showSpeed)
                .SetDelay(initialDelay + index * delay)
                .SetEase(easing);
            ShowEffectAsync(index).Forget();
        }

        private async UniTaskVoid ShowEffectAsync(int index)
        {
            // Uses the same stagger plus effectDelay, so with the defaults index 2 bursts at 1.0
            // s. Passing DOTween.defaultTimeScaleIndependent keeps this wait on the same time base
            // as the default-update scale tween.
            await Tasks.DelaySec(initialDelay + index * delay + effectDelay, GetDestroyToken(), DOTween.defaultTimeScaleIndependent);
            ShowEffect();
        }

        private void ShowEffect()
        {
            particle.SetActive(true);
            // Clearing before Play restarts the burst from empty; the true arguments include child
            // systems.
            particle.Clear(true);
            particle.Play(true);
            MB.SoundsManager.PlaySoundEffect(Sounds.SeasonRewardsPopupSlot);
        }

        private void HideEffect() => particle.SetActive(false);

        /// <summary>
        /// Polled every frame, so the button follows pick availability without needing an event
        /// from the service.
        /// </summary>
        private void Update() => button.interactable = CornerstonesService.CanPickOption(index);

        private void EditorSetUp()
        {
            this.EnsureComponent(effectSlot, out effectSlot);
            this.EnsureComponent(button, out button, "Button");
            EnsureComponent(etherealMarker, out etherealMarker, "EtheralMarker");
            this.EnsureComponent(desc, out desc, "BG2/Desc");
            this.EnsureComponent(particle, out particle, "Particle");
            this.EnsureComponent(nameText, out nameText, "BG2/Header");
        }
    }
}
