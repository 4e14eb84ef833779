/*
 * Shows one selectable modifier as an effect icon, its name, a frame tinted by whether the
 * modifier is positive or negative, and a toggle, with an effect tooltip on hover. The toggle
 * writes its state straight into the ModifierData the slot was given, so the owner reads the picks
 * from those same objects through GetModifier. UpdateCheckbox reapplies isPicked to the toggle
 * after the data has been changed somewhere else.
 */
using System;
using Rendania.WorldMap.ConditionsCreator;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UE = UnityEngine.EventSystems;
using Rendania.View;
using Rendania.View.HUD;
using Rendania.View.UI;

namespace Rendania.WorldMap.UI.CustomGames
{
    public class ModifierSlot : WorldMB
    {
        [SerializeField] private TooltipTrigger trigger;
        [SerializeField] private TooltipSettingsOverride tooltipSettings;

        [SerializeField] private ToggleButton toggle;
        [SerializeField] private Image icon;
        [SerializeField] private Image frame;
        [SerializeField] private TMP_Text label;


        ModifierData modifier;


        private void Start()
        {
            trigger.OnPointerEnter.Subscribe(_ => ShowTooltip()).AddTo(this);
            trigger.OnPointerExit.Subscribe(_ => HideTooltip()).AddTo(this);
        }

        public void SetUp(ModifierData modifier)
        {
            this.modifier = modifier;

            SetUpToggle();
            SetUpIcon();
            SetUpFrame();
            SetUpName();

            SetAsLast();
            SetActive(true);
        }

        private void SetUpToggle()
        {
            // The toggle starts from the data's isPicked flag, not from any state held in the
            // slot.
            toggle.SetUp(modifier.isPicked, OnUserInput);
        }

        private void SetUpIcon()
        {
            icon.sprite = GetEffect().GetIcon();
        }

        private void SetUpFrame()
        {
            frame.color =
                modifier.isPositive ?
                    Settings.RewardColorCommonPositive :
                    Settings.RewardColorCommonNegative;
        }

        private void SetUpName()
        {
            label.text = GetEffect().DisplayName;
        }

        private void OnUserInput(bool isOn)
        {
            // This changes the shared ModifierData in place and fires no callback, so the owner
            // only sees the change when it reads the data.
            modifier.isPicked = isOn;
        }

        public ModifierData GetModifier() => modifier;

        /// <summary>
        /// The effect is looked up by the modifier's key on each call. The icon, name and tooltip
        /// all go through this lookup.
        /// </summary>
        private Rendania.Model.EffectModel GetEffect()
        {
            return Settings.GetEffect(modifier.effect);
        }

        private void ShowTooltip()
        {
            // The null-conditional call skips showing the tooltip when TooltipsService returns no
            // EffectTooltip.
            TooltipsService
                .Get<EffectTooltip>()
                ?.Show(this.GetRectTransform(), tooltipSettings.settings, GetEffect());
        }

        private void HideTooltip()
        {
            TooltipsService
                .Get<EffectTooltip>()
                ?.Hide(this.GetRectTransform());
        }

        public void UpdateCheckbox()
        {
            // The same toggle setup runs again with the same handler, which brings the visual back
            // in line with isPicked.
            toggle.SetUp(modifier.isPicked, OnUserInput);
        }

        #region Editor

        private void EditorSetUp()
        {
            this.EnsureComponent(trigger, out trigger);
            this.EnsureComponent(tooltipSettings, out tooltipSettings);
            this.EnsureComponent(toggle, out toggle, "Toggle");
            this.EnsureComponent(icon, out icon, "Icon");
            this.EnsureComponent(frame, out frame, "Frame");
            this.EnsureComponent(label, out label, "Label");
        }

        #endregion
    }
}
