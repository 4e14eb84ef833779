/*
 * Reveals an unlocked meta reward. Show fills the icon and the optional name and amount, reorders
 * the slot, activates it, restarts the unlock particles and plays the unlock sound if enabled.
 * Hovering opens the shared model tooltip. A flag makes disabling the slot close that tooltip only
 * if it was opened here.
 */
using Rendania.Model.Meta;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using Rendania.Sounds;
using Rendania.Tools;

namespace Rendania.View.HUD {
    public class MetaRewardSlot : GameMB, IPointerEnterHandler, IPointerExitHandler {

        [SerializeField] UnityEngine.UI.Image icon;
        [SerializeField] TMP_Text nameText;
        [SerializeField] ParticleSystem[] unlockParticles;
        /// <summary>
        /// Lets a slot reveal its reward silently. It defaults to playing the sound.
        /// </summary>
        [SerializeField] bool playSound = true;
        //Optional
        [Header("Optional")]
        [SerializeField] TMP_Text amountText;

        protected MetaRewardModel model;
        bool showingTooltip;

        public void Show(MetaRewardModel model) {
            this.model = model;
            SetIcon(model.Icon);
            SetName(model.DisplayName);
            SetUpAmount(model);
            SetAsLast();
            SetActive(true);
            SwitchParticle(true);
            PlayUnlockSound();
        }

        void SetIcon(Sprite sprite) {
            icon.sprite = sprite;
        }

        void SetName(string displayName) {
            if (nameText == null) { return; }
            nameText.text = displayName;
        }

        void SetUpAmount(MetaRewardModel model) {
            if (amountText == null) { return; }
            var amount = model.GetAmountText();
            amountText.text = amount;
            // The amount label is hidden whenever the model's amount text fails IsNotNone.
            amountText.SetActive(amount.IsNotNone());
        }

        public void OnPointerEnter(PointerEventData eventData) {
            ShowTooltip();
        }

        public void OnPointerExit(PointerEventData eventData) {
            HideTooltip();
        }

        void SwitchParticle(bool active) {
            foreach (var unlock in unlockParticles) {
                // Each particle object is switched and, when turned on, restarted with Play, so
                // repeated Show calls replay the effect.
                unlock.SetActive(active);
                if (active) {
                    unlock.Play();
                }
            }
        }

        void PlayUnlockSound() {
            if (playSound) {
                SoundsManager.PlaySoundEffect(Sounds.MetaRewardUnlock);
            }
        }

        void OnDisable() {
            if (showingTooltip) {
                HideTooltip();
            }
        }

        void ShowTooltip() {
            showingTooltip = true;
            GetTooltip()?.Show(
                RectTransform,
                model.DisplayName,
                model.label.ToString(),
                model.Description,
                model.Icon,
                GetTooltipSettings()
            );
        }

        void HideTooltip() {
            // Clears the flag even when no tooltip was found, so OnDisable does not try to hide it
            // again.
            GetTooltip()?.Hide(RectTransform);
            showingTooltip = false;
        }

        ModelTooltip GetTooltip() => TooltipsService.Get<ModelTooltip>();

        TooltipSettings GetTooltipSettings() => GetComponent<TooltipSettingsOverride>()?.settings;

        protected virtual void EditorSetUp() {
            this.EnsureComponent(icon, out icon, "Icon");
            this.EnsureComponent(nameText, out nameText, "Name");
            this.EnsureComponent(amountText, out amountText, "Amount");
            this.EnsureArray(unlockParticles, out unlockParticles, searchKey: "UnlockParticle");
            // Particles are left switched off by editor set-up, so they appear only when Show
            // turns them on.
            SwitchParticle(false);
        }
    }
}
