/*
 * Drives one effect card in the altar pick list. SetUp stores the effect and the owner's pick
 * callback, then fills in the name, description, price and button texts. It then plays a staggered
 * scale-in, followed by a particle burst and a sound. The button's interactable state is polled
 * every frame from AltarService.CanBuy. Texts and button are also refreshed when the
 * villagers-allowed setting changes while the slot is active. Clicking hands the model back
 * through the callback.
 */
using System;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Rendania.Model;
using Rendania.View.HUD;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Buildings.UI.Altars
{
    public class AltarEffectSlot : GameMB
    {
        /// <summary>
        /// Stagger schedule: the card appears at initialDelay + index * delay, so with the defaults
        /// index 2 starts at 0.9s and its particle effect fires 0.1s later, at 1.0s.
        /// </summary>
        [Header("Anim")]
        [SerializeField] float initialDelay = .3f;
        [SerializeField] float delay = .3f;
        [SerializeField] float effectDelay = .1f;
        /// <summary>
        /// The scale tween lasts 1 / showSpeed seconds, so 1 gives one second and 2 gives half a
        /// second.
        /// </summary>
        [SerializeField] float showSpeed = 1f;
        [SerializeField] Ease easing = Ease.OutBack;

        [SerializeField] EffectSlot effectSlot;
        [SerializeField] Button button;
        [SerializeField] SimpleTooltipRemoteTrigger buttonTooltipTrigger;
        [SerializeField] TMP_Text buttonText;
        [SerializeField] TMP_Text nameText;
        [SerializeField] TMP_Text priceText;
        [SerializeField] TMP_Text desc;
        [SerializeField] ParticleSystem particle;

        /// <summary>
        /// Assigned in SetUp; OnClick invokes it, so SetUp must run before the button can be
        /// clicked.
        /// </summary>
        Action<AltarEffectModel> pickCallback;
        AltarEffectModel model;

        void Start()
        {
            StartButtons();
            StartTooltips();
            PrepareForEvents();
        }

        void StartTooltips()
        {
            buttonTooltipTrigger.SetUp(GetButtonTooltip);
        }

        void StartButtons()
        {
            button.onClick.AddListener(OnClick);
        }

        void PrepareForEvents()
        {
            AltarService.OnVillagersAllowedChanged
                .WhenActive(this)
                .Subscribe(_ => OnVillagersAllowedChanged())
                .AddTo(this);
        }

        public void SetUp(AltarEffectModel model, int index, Action<AltarEffectModel> pickCallback)
        {
            this.model = model;
            this.pickCallback = pickCallback;

            SetUpSlot();
            SetUpTexts();
            SetUpButton();
            // The particle stays off until the delayed ShowEffect switches it on.
            HideEffect();
            Animate(index);
        }

        void OnVillagersAllowedChanged()
        {
            SetUpTexts();
            SetUpButton();
        }

        void SetUpSlot() => effectSlot.SetUp(model.upgradedEffect);

        void SetUpTexts()
        {
            nameText.SetText(model.upgradedEffect.DisplayName);
            buttonText.SetText(GetText(IsUpgrade()
                ? "GameUI_AltarPanel_PickButton_Upgrade"
                : "GameUI_Orders_PickButton"));
            priceText.SetText(GetPriceText());
            desc.text = GetDescription();
        }

        string GetDescription()
        {
            // When the effect has a tooltip footnote, it is appended in parentheses after the
            // description.
            return model.upgradedEffect.GetTooltipFootnote().IsNone()
                ? model.upgradedEffect.Description
                : model.upgradedEffect.Description + " (" + model.upgradedEffect.GetTooltipFootnote() + ")";
        }

        string GetPriceText()
        {
            // The villagers part is appended only when the effect has a non-zero villagers price
            // and villagers are allowed, giving e.g. "5<sprite> + 2<sprite>"; otherwise only the
            // meta price shows.
            return AltarService.GetVillagersPriceFor(model) == 0 || AltarService.AreVillagersAllowed() == false
                ? GetMetaPriceText()
                : GetMetaPriceText() + " + " + GetVillagersPriceText();
        }

        string GetMetaPriceText() =>
            $"{AltarService.GetFullMetaPriceFor(model)}<sprite name={Settings.altarConfig.metaValueTextTag}>";

        string GetVillagersPriceText() =>
            $"{AltarService.GetVillagersPriceFor(model)}<sprite name={Settings.altarConfig.villagersTextTag}>";

        /// <summary>
        /// Polled every frame so the button's interactable state tracks CanBuy without needing an
        /// event for it.
        /// </summary>
        void Update()
        {
            SetUpButton();
        }

        void SetUpButton() => button.interactable = AltarService.CanBuy(model);

        void OnClick() => pickCallback(model);

        void Animate(int index)
        {
            // Starts at zero scale so the card grows in from nothing.
            transform.localScale = Vector3.zero;

            transform
                .DOScale(1, 1 / showSpeed)
                .SetDelay(initialDelay + index * delay)
                .SetEase(easing);

            ShowEffectAsync(index).Forget();
        }

        async UniTaskVoid ShowEffectAsync(int index)
        {
            // Waits on the same schedule as the scale tween plus effectDelay, is cancelled by the
            // destroy token if the slot goes away, and follows DOTween's default time-scale
            // setting.
            await Tasks.DelaySec(initialDelay + index * delay + effectDelay, GetDestroyToken(), DOTween.defaultTimeScaleIndependent);

            ShowEffect();
        }

        void ShowEffect()
        {
            particle.SetActive(true);
            // Clear before Play so a reused slot restarts the burst from an empty system.
            particle.Clear();
            particle.Play();
            
            SoundsManager.PlaySoundEffect(Sounds.SeasonRewardsPopupSlot);
        }

        void HideEffect()
        {
            particle.SetActive(false);
        }

        bool IsUpgrade() => AltarService.IsUpgrade(model);

        string GetButtonTooltip() => GetText(IsUpgrade()
            ? "GameUI_AltarPanel_PickTooltip_UpgradeDesc"
            : "GameUI_AltarPanel_PickTooltip_RegularDesc");

        void EditorSetUp()
        {
            this.EnsureComponent(effectSlot, out effectSlot);
            this.EnsureComponent(button, out button, "Button");
            this.EnsureComponent(particle, out particle, "Particle");
            this.EnsureComponent(nameText, out nameText, "BG2/Header");
            this.EnsureComponent(desc, out desc, "BG2/Desc");
        }
    }
}
