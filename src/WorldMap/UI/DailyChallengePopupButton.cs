/*
 * The daily challenge's world-map button. It follows the same pattern as the custom game button:
 * on Start it wires the click, the tooltip and the blackboard refresh events, and it defers its
 * first refresh until the map is ready. Clicking publishes a popup request carrying the animation
 * flag. Unlocking differs: a debug mode forces the button open, and the tooltip has an extra
 * fallback text.
 */
using System;
using Rendania.View;
using Rendania.View.HUD;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI
{
    public class DailyChallengePopupButton : WorldMB
    {
        [SerializeField] private bool hideForTutorial;
        /// <summary>
        /// Published as the request payload; DailyChallengePopup receives it as its playShowAnim
        /// argument.
        /// </summary>
        [SerializeField] private bool playShowAnim = true;
        [SerializeField] private Button button;
        [SerializeField] private SimpleTooltipRemoteTrigger tooltipTrigger;

        private void Start()
        {
            StartButton();
            StartTooltip();
            PrepareForEvents();
            CallWhenMapReady(Refresh);
        }

        private void StartTooltip()
        {
            tooltipTrigger.SetUp(GetTooltipDesc);
        }

        private void StartButton()
        {
            button.AddCallback(OnClick);
        }

        private void PrepareForEvents()
        {
            WorldBlackboardService.CapitalUpgradeUnlocked
                .Subscribe(_ => Refresh())
                .AddTo(this);

            WorldBlackboardService.OnCapitalClosed
                .Subscribe(_ => Refresh())
                .AddTo(this);

            // Only the CycleEnded phase triggers a refresh; every other phase is filtered out.
            WorldBlackboardService.OnCycleEndPhase
                .Where(phase => phase == CycleEndPhase.CycleEnded)
                .Subscribe(_ => Refresh())
                .AddTo(this);
        }

        private void OnClick()
        {
            WorldBlackboardService.DailyChallengePopupRequested.OnNext(playShowAnim);
        }

        private void Refresh()
        {
            SetUpButton();
        }

        private void SetUpButton()
        {
            button.interactable = CanBeClicked();
            // The tooltip is active only while the button is disabled.
            tooltipTrigger.enabled = !button.interactable;
            // Visible unless both the tutorial is active and hideForTutorial is set.
            SetActive(!TutorialService.IsActive() || !hideForTutorial);
        }

        private bool CanBeClicked()
        {
            // Ironman mode blocks the button even when it is unlocked.
            return !MB.IsIronman && IsUnlocked();
        }

        private bool IsUnlocked()
        {
            // DebugModes.Daily bypasses the meta perk check, which affects both clickability and
            // the tooltip.
            if (DebugModes.Daily)
                return true;

            return MetaPerksService.IsDailyChallengeEnabled();
        }

        private string GetTooltipDesc()
        {
            // Reasons are checked in a fixed order: ironman, then demo build, then a locked perk;
            // the first match supplies the text.
            if (MB.IsIronman)
                return GetText(Texts.IronmanLocked);

            if (MB.Build.isDemo)
                return GetText("WorldUI_CapitalPanel_LockedText");

            if (!IsUnlocked()) 
                return GetText("WorldUI_DailyChallange_ButtonLocked");

            // Fallback text when none of the earlier causes applies.
            return GetText("WorldUI_CycleOverHeader");
        }

        private void Reset()
        {
            this.EnsureComponent(button, out button);
            this.EnsureComponent(tooltipTrigger, out tooltipTrigger);
        }
    }
}
