/*
 * Shows one goal row in the goals popup and lets the player claim its reward. SetUp stores the
 * goal's state and model, then refreshes every visual from those two fields. Complete and
 * DebugComplete change the state and call SetUp again, so every redraw reads the same source. A
 * row is in one of three phases: in progress (counter shows progress), completed but not rewarded
 * (frames shown, button usable outside an active game), or rewarded (greyed icon, blend overlay,
 * toggle hidden). In a demo build, goals not flagged for the demo are locked, which hides the
 * description, counter and toggle.
 */
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UniRx;
using Rendania.Model.Goals;
using Rendania.Model.Meta;
using Rendania.Model.State;
using Rendania.View;
using Rendania.View.HUD;
using Rendania.View.Popups;
using Rendania.View.UI;
using Rendania.Controller;
using System;
using UnityEngine.Assertions;
using Rendania.Model;

namespace Rendania.WorldMap.UI.Goals
{
	public class GoalSlot : MB
	{
        [SerializeField] private Image icon;
        [SerializeField] private TMP_Text counter;
        [SerializeField] private TMP_Text descText;
        [SerializeField] private TMP_Text nameText;
        [SerializeField] private TMP_Text iconText;
        [SerializeField] private Toggle trackToggle;
        [SerializeField] private ButtonAdv completeButton;
        [SerializeField] private GameObject toCompleteFrame;
        [SerializeField] private GameObject toCompleteFrameMain;
        [SerializeField] private GameObject completedBlend;
        [SerializeField] private GameObject demoBlend;
        [SerializeField] private GameObject achivMarker;
        [SerializeField] private HorizontalLayout layout;
        [SerializeField] private List<GoalRewardSlot> rewardsSlots;

        /// <summary>
        /// Shared with the button and toggle handlers, which act on the goal last passed to SetUp.
        /// SwitchTracking writes into this state object directly.
        /// </summary>
        private GoalState state;
        private GoalModel model;

		private void Start()
		{
            StartButtons();
		}

        private void StartButtons()
        {
            // Subscribed once in Start, so SetUp can run many times without stacking handlers.
            completeButton.OnClick.Subscribe(_ => Complete()).AddTo(this);
            // Clicks reported as failed reach DebugComplete only while the goals debug mode is on.
            completeButton.OnFailedClick.Where(_ => DebugModes.Goals).Subscribe(_ => DebugComplete()).AddTo(this);
            trackToggle.OnValueChangedAsObservable().Subscribe(SwitchTracking).AddTo(this);
        }

        public void SetUp(GoalState state, GoalModel model)
        {
            this.state = state;
            this.model = model;
            
            SetUpIcon();
            SetUpFrame();
            SetUpTexts();
            SetUpToggle();
            SetUpButton();
            SetUpRewards();
            SetUpIconText();
            SetUpBlend();
            SetUpDemoBlend();
            SetUpAchivMarker();
            SetActive(true);
        }

        private void SetUpIcon()
        {
            icon.sprite = model.icon;
            // Setting null when not rewarded clears any greyscale left over from an earlier goal
            // shown in this row.
            icon.material = state.rewarded
                ? MB.Prefabs.UIGreyscaleMaterial
                : null;
        }

        private void SetUpFrame()
        {
            // Both frames mark the middle phase only: completed but not yet rewarded.
            toCompleteFrame.SetActive(state.completed && !state.rewarded);
            toCompleteFrameMain.SetActive(state.completed && !state.rewarded);
        }

        private void SetUpIconText()
        {
            iconText.text = model.iconText;
        }

        private void SetUpTexts()
        {
            nameText.SetText(model.displayName);
            descText.SetText(model.Description);

            counter.text = GetCounterText();
            
            descText.SetActive(!IsDemoLocked());
            counter.SetActive(!IsDemoLocked());
        }

        /// <summary>
        /// The checks run in priority order: rewarded beats completed, and completed beats
        /// progress. For example, a goal that is completed and not rewarded never shows its
        /// progress text.
        /// </summary>
        private string GetCounterText()
        {
            if (state.rewarded)
            {
                return GetText("GameUI_Orders_CompletedLower");
            }

            if (state.completed)
            {
                // Mirrors CanComplete: a completed goal cannot be claimed while
                // GameController.IsGameActive, so a different text is shown then.
                return GetText(GameController.IsGameActive
                    ? "WorldUI_GoalsPopup_Slot_OnlyInCitadel"
                    : "WorldUI_GoalsPopup_Slot_ClickToComplete");
            }

            return model.GetMetaProgressText(state);
        }

        private void SetUpToggle()
        {
            trackToggle.isOn = state.tracked;
            // A rewarded goal's toggle is also hidden by ShouldToggleBeActive, so this only
            // matters if that visibility rule changes.
            trackToggle.interactable = !state.rewarded;
            trackToggle.SetActive(ShouldToggleBeActive());
        }

        private bool ShouldToggleBeActive()
        {
            return !state.rewarded && !IsDemoLocked();
        }

        private void SetUpButton()
        {
            completeButton.CanInteract = CanComplete();
        }

        private bool CanComplete()
        {
            // All three conditions are required. For example, completed, not rewarded and no
            // active game gives true; any active game gives false.
            return state.completed && !state.rewarded && !GameController.IsGameActive;
        }

        private void SetUpRewards()
        {
            // Slots are reused by index. After the loop, i equals the reward count and is passed
            // to HideRest for the remaining slots. For example, 2 rewards with 4 slots sets up
            // slots 0 and 1.
            var i = 0;
            foreach (var reward in model.rewards)
            {
                this.GetOrCreate(rewardsSlots, i++).SetUp(reward, state.rewarded);
            }

            this.HideRest(rewardsSlots, i);
            layout.Rebuild(rewardsSlots);
        }

        /// <summary>
        /// SetUp runs last so the row is redrawn from the state after the service call and the
        /// sound.
        /// </summary>
        private void Complete()
        {
            MB.GoalsService.RewardGoal(state, model);
            PlayCompletedSound();
            SetUp(state, model);
        }

        private void PlayCompletedSound()
        {
            MB.SoundsManager.PlaySoundEffect(MB.Sounds.GoalCompleted);
        }

        private void SwitchTracking(bool isOn)
        {
            state.tracked = isOn;
        }

        private void SetUpBlend()
        {
            completedBlend.SetActive(state.rewarded);
        }

        private void SetUpDemoBlend()
        {
            demoBlend.SetActive(IsDemoLocked());
        }

        private void SetUpAchivMarker()
        {
            achivMarker.SetActive(model.isAchiv);
        }
        
        /// <summary>
        /// Only marks the goal completed; it does not reward it, so the normal Complete button
        /// still has to be used. A goal that is already completed is left untouched.
        /// </summary>
        private void DebugComplete()
        {
            Assert.IsTrue(MB.IsDebugMode);
            if (state.completed)
            {
                return;
            }
            state.completed = true;
            SetUp(state, model);
        }

        /// <summary>
        /// Locked only in a demo build, and only for goals whose model is not flagged for the demo.
        /// </summary>
        private bool IsDemoLocked()
        {
            return MB.Build.isDemo && !model.isInDemo;
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(completeButton, out completeButton);

            this.EnsureComponent(icon, out icon, "Icon");
            this.EnsureComponent(counter, out counter, "Mid/Counter");
            this.EnsureComponent(nameText, out nameText, "Mid/Name");
            this.EnsureComponent(descText, out descText, "Mid/Desc");
            this.EnsureComponent(descText, out descText, "Icon/Counter");
            EnsureComponent(toCompleteFrame, out toCompleteFrame, "Icon/ToCompleteFrame");
            EnsureComponent(toCompleteFrameMain, out toCompleteFrameMain, "BG/ToCompleteFrame");
            EnsureComponent(completedBlend, out completedBlend, "CompletedBlend");
            EnsureComponent(demoBlend, out demoBlend, "DemoBlend");
            this.EnsureComponent(trackToggle, out trackToggle, "TrackToggle");
            EnsureComponent(achivMarker, out achivMarker, "AchivMarker");
            this.EnsureComponent(layout, out layout, "BG/Rewards/Slots");
            this.EnsureArray(rewardsSlots, out rewardsSlots);
        }
    }
}
