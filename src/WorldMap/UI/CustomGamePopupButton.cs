/*
 * A world-map button that opens the custom game popup and keeps its own clickability and
 * visibility up to date. On Start it wires the click handler and the tooltip and subscribes to
 * blackboard events. It also defers its first refresh until the map is ready. Each refresh then
 * recomputes whether the button can be clicked and whether it is shown. The tooltip runs only
 * while the button is disabled, and its text gives the first matching reason for the lock.
 */
using System;
using Rendania.View;
using Rendania.View.HUD;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI
{
    public class CustomGamePopupButton : WorldMB
    {
        /// <summary>
        /// When set, the button is hidden while the tutorial is active; when clear, tutorial state
        /// has no effect on visibility.
        /// </summary>
        [SerializeField] private bool hideForTutorial;
        /// <summary>
        /// Sent as the payload of the popup request, so the listening popup receives this value as
        /// its show-animation choice.
        /// </summary>
        [SerializeField] private bool playShowAnim = true;
        [SerializeField] private Button button;
        [SerializeField] private SimpleTooltipRemoteTrigger tooltipTrigger;

        private void Start()
        {
            StartButton();
            StartTooltip();
            PrepareForEvents();
            // Refresh is scheduled through CallWhenMapReady instead of being called here, so the
            // first state is computed only once the map is ready.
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
            // Each subscription is bound to this component with AddTo, so it is disposed together
            // with the component.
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
            WorldBlackboardService.CustomGamePopupRequested.OnNext(playShowAnim);
        }

        private void Refresh()
        {
            SetUpButton();
        }

        private void SetUpButton()
        {
            button.interactable = CanBeClicked();
            // The tooltip is enabled exactly when the button is not interactable, so it only
            // appears to explain a lock.
            tooltipTrigger.enabled = !button.interactable;
            // Visible unless both the tutorial is active and hideForTutorial is set.
            SetActive(!TutorialService.IsActive() || !hideForTutorial);
        }

        private bool CanBeClicked()
        {
            // Ironman mode disables the button even when the custom game perk is enabled.
            return !MB.IsIronman && IsUnlocked();
        }

        private bool IsUnlocked()
        {
            return MetaPerksService.IsCustomGameEnabled();
        }

        private string GetTooltipDesc()
        {
            // The first matching cause wins: ironman first, then a demo build, then the generic
            // locked text.
            if (MB.IsIronman)
                return GetText(Texts.IronmanLocked);

            if (MB.Build.isDemo)
                return GetText("WorldUI_CapitalPanel_LockedText");

            return GetText("WorldUI_CustomGames_ButtonLocked");
        }

        private void Reset()
        {
            // Unity calls Reset in the editor; each serialized reference is passed to
            // EnsureComponent, which assigns it through the out parameter.
            this.EnsureComponent(button, out button);
            this.EnsureComponent(tooltipTrigger, out tooltipTrigger);
        }
    }
}
