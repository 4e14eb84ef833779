/*
 * A HUD button that asks for the consumption popup by click or hotkey, and greys itself out while
 * the consumption control meta perk is off. Start wires the click listener, the tooltip text
 * source and a subscription to the blackboard's blocked-control event, then leaves the rest to
 * SetUp once the game is ready. When a tutorial runs in the current biome, SetUp hides the button
 * and registers no update. Otherwise it refreshes interactability and adds a per-frame hotkey
 * check. Clicks and the hotkey both push popupAnim through the same blackboard subject.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Rendania.View.HUD
{
    public class ConsumptionPopupButton : GameMB
    {
        [SerializeField] private Button button;
        /// <summary>
        /// Sent as the payload of every popup request; when false, SelfUpdate also skips the hotkey
        /// check.
        /// </summary>
        [SerializeField] private bool popupAnim = true;
        [SerializeField] private SimpleTooltipRemoteTrigger tooltipTrigger;

        private void Start()
        {
            StartButton();
            StartTooltipTrigger();
            PrepareForEvents();
            CallWhenGameReady(SetUp);
        }

        private void PrepareForEvents()
        {
            // Any emission re-evaluates interactability, whatever its value; AddTo ties the
            // subscription's lifetime to this component.
            GameBlackboardService.OnConsumptionControlBlocked
                .Subscribe(_ => RefreshButton())
                .AddTo(this);
        }

        private void StartTooltipTrigger()
        {
            tooltipTrigger.SetUp(GetTooltipDesc);
        }

        private void SetUp()
        {
            if (MB.TutorialService.IsAnyTutorial(GameMB.Biome))
            {
                SetActive(false);
                return;
            }

            RefreshButton();
            SetUpUpdate(SelfUpdate);
            SetActive(true);
        }

        private void StartButton()
        {
            button.onClick.AddListener(ShowPopup);
        }

        private void ShowPopup()
        {
            GameMB.GameBlackboardService.ConsumptionPopupRequested.OnNext(popupAnim);
        }

        private bool IsUnlocked()
        {
            return MB.MetaPerksService.IsConsumptionControlEnabled();
        }

        private void RefreshButton()
        {
            button.SetInteractable(ShouldBeInteractable(), MB.Prefabs.UIGreyscaleMaterial, null);
        }

        private bool ShouldBeInteractable()
        {
            return IsUnlocked();
        }

        private void SelfUpdate()
        {
            // The hotkey only works while the button is interactable, so a locked perk also blocks
            // the keyboard route.
            if (popupAnim && button.interactable)
            {
                if (MB.InputService.WasTriggered(MB.InputConfig.ConsumptionPopup))
                    ShowPopup();
            }
        }

        private string GetTooltipDesc()
        {
            if (!IsUnlocked())
                return GetText("GameUI_ConsumptionPopupButton_LockedInMeta_Desc");

            // The unlocked text is the activation name followed directly by the optional control
            // hint, with no separator added here.
            return $"{GetText("MetaReward_ConsumptionControlActivation_Name")}{MB.InputService.GetOptionalControlDisplayString(MB.InputConfig.ConsumptionPopup)}";
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(button, out button, null, 0);
            this.EnsureComponent(tooltipTrigger, out tooltipTrigger, null, 0);
        }
    }
}
