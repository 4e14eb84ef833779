/*
 * Abstract base for the panel of a selected building. SetUpBuilding stores the building in the
 * static currentBuilding and then fills the texts, label, move and sleep buttons, optional
 * sub-panels, specialization icons and the prev/next browsing controls. It also watches for the
 * building's removal, notifies the mode service, starts sounds, rebuilds layouts and fires the
 * shown event. While active, Update refreshes the workers panel, matches the panel's height to its
 * content, runs the subclass's OnUpdate and handles cancel and prev/next input. Hide reverses this
 * and clears currentBuilding.
 */
using Rendania.Model;
using Rendania.Model.Sound;
using Rendania.Services;
using Rendania.View;
using Rendania.View.HUD;
using System;
using System.Collections.Generic;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Buildings.UI
{
    public abstract class BuildingPanel : PreviewPanel
    {
        [SerializeField] private TMP_Text nameText;
        [SerializeField] private TMP_Text descText;
        [SerializeField] private TMP_Text amountText;
        [SerializeField] private TMP_Text label;
        [SerializeField] private TMP_Text specializationText;
        [SerializeField] private BuildingMoveButton moveButton;
        [SerializeField] private BuildingSleepButton sleepButton;
        [SerializeField] private Button nextButton;
        [SerializeField] private Button prevButton;
        [SerializeField] private BuildingEffectsPanel effectsPanel;
        [SerializeField] private BuildingConstructionPanel constructionPanel;
        [SerializeField] private BuildingWorkersPanel workersPanel;
        [SerializeField] private List<SpecializationIcon> specializationIcons;
        [SerializeField] private LayoutGroup[] layoutGroups;

        [Header("Optional Building Elements")]
        [SerializeField] private BuildingUpgradesPanel upgradesPanel;

        /// <summary>
        /// Static, so it is shared by every panel instance. The latest SetUpBuilding overwrites it,
        /// and Hide sets it to null.
        /// </summary>
        public static Building currentBuilding;

        /// <summary>
        /// Removal subscription for the current building. It is disposed before each new
        /// subscription and on Hide, so only one building is watched at a time.
        /// </summary>
        private IDisposable buildingRemovedRoutine;

        protected abstract void OnUpdate();

        protected override void Start()
        {
            base.Start();
            StartButtons();
            PrepareForEvents();
            PrepareForConflictingModes();
        }

        protected void SetUpBuilding(Building building)
        {
            // currentBuilding must be assigned before the steps that follow, since each of them
            // reads it.
            SetUp();
            currentBuilding = building;
            SetUpTexts();
            SetUpLabel();
            SetUpMoveButton();
            SetUpSleepButton();
            SetUpUpgradesPanel();
            SetUpEffectsPanel();
            SetUpConstructionPanel();
            SetUpWorkersPanel();
            SetUpSpecializations();
            SetUpMovingBetweenButtons();
            WatchForBuildingRemoval();
            AdjustMode();
            PlayShowSound();
            PlayBackgroundSound();
            UpdateLayouts();
            FireShowEvents();
        }

        /// <summary>
        /// Runs when the shown building finishes construction and refreshes the parts that depend
        /// on the finished flag.
        /// </summary>
        private void OnBuildingFinished()
        {
            SetUpMoveButton();
            SetUpSleepButton();
            SetUpWorkersPanel();
        }

        private void WatchForBuildingRemoval()
        {
            buildingRemovedRoutine?.Dispose();
            // The value present at subscription time is skipped, so Hide is triggered only by
            // later emissions and not by subscribing.
            buildingRemovedRoutine = currentBuilding.IsRemoved
                .SkipLatestValueOnSubscribe()
                .Subscribe(Hide);
        }

        private void AdjustMode()
        {
            GameMB.ModeService.BuildingPanelShown();
        }

        private void SetUpUpgradesPanel()
        {
            if (upgradesPanel == null)
                return;

            // A building without upgrades hides the upgrades panel. Otherwise the panel receives
            // the building cast to UpgradableBuilding.
            if (!currentBuilding.HasUpgrades)
            {
                upgradesPanel.Hide();
                return;
            }

            upgradesPanel.SetUp(currentBuilding as UpgradableBuilding, this);
        }

        private void SetUpEffectsPanel()
        {
            effectsPanel?.SetUp(currentBuilding);
        }

        private void SetUpConstructionPanel()
        {
            constructionPanel?.SetUp(currentBuilding);
        }

        private void SetUpWorkersPanel()
        {
            // The workers panel is set up only for production buildings. For other buildings it is
            // left as it was here.
            if (currentBuilding is ProductionBuilding production)
            {
                workersPanel?.SetUp(production);
            }
        }

        private void SetUpSpecializations()
        {
            // Only visible tags get icons. For example, tags [visible, hidden, visible] produce 2
            // icons, and any remaining icons are hidden.
            int i = 0;
            foreach (var tag in currentBuilding.BuildingModel.tags)
            {
                if (tag.visible)
                {
                    this.GetOrCreate(specializationIcons, i++).SetUp(tag);
                }
            }

            this.HideRest(specializationIcons, i);
            SetUpSpecializationsTextSize();
            // The specialization text is shown only when at least one visible tag exists.
            specializationText.SetParentActive(i > 0);
        }

        private void SetUpSpecializationsTextSize()
        {
            specializationText.rectTransform.sizeDelta = specializationText.GetPreferredValues();
        }

        public override void Hide()
        {
            // FireHideEvents and Deselect both read currentBuilding, so it is cleared only after
            // them.
            buildingRemovedRoutine?.Dispose();
            workersPanel?.Hide();
            FireHideEvents();
            Deselect();
            currentBuilding = null;
            base.Hide();
        }

        private void Deselect()
        {
            // Clears the pick only when the picked object is this building, so a pick of something
            // else is left untouched.
            if (currentBuilding.IsSame(GameMB.GameInputService.PickedObject.Value))
                GameMB.GameInputService.Pick(null);
        }

        private void SetUpTexts()
        {
            nameText.text = currentBuilding.BuildingModel.displayName.Text;
            descText.text = currentBuilding.BuildingModel.Description;
        }

        private void SetUpLabel()
        {
            label.text = currentBuilding.BuildingModel.displayLabel?.ToString();
            // The label stays hidden when the model has no label text.
            label.SetActive(label.text.IsNotNone());
        }

        private void SetUpMoveButton()
        {
            moveButton.SetUp(currentBuilding);
        }

        private void SetUpSleepButton()
        {
            sleepButton.SetUp(currentBuilding);
        }

        private void Update()
        {
            // Does nothing while the panel is hidden or no building is set.
            if (!IsActive() || currentBuilding == null)
                return;

            UpdateWorkersPanel();
            UpdatePosition();
            OnUpdate();
            UpdateInput();
        }

        public void UpdateLayouts()
        {
            layoutGroups.ForceRebuild();
        }

        private void UpdateInput()
        {
            if (MB.InputService.WasCanceled())
            {
                Hide();
                PlayHideSound();
            }

            if (WasShowNextClicked())
            {
                ShowNext();
            }

            if (WasShowPrevClicked())
            {
                ShowPrev();
            }
        }

        private bool WasShowPrevClicked()
        {
            // The prev shortcut counts only when the button is interactable, visible in the
            // hierarchy, and the moving-between lock is free.
            if (prevButton.interactable
                && prevButton.gameObject.activeInHierarchy
                && !GameMB.ConstructionService.MovingBetweenLock.IsLocked())
                return MB.InputService.WasTriggered(MB.InputConfig.MoveToPrevBuilding);
            return false;
        }

        private bool WasShowNextClicked()
        {
            if (nextButton.interactable
                && nextButton.gameObject.activeInHierarchy
                && !GameMB.ConstructionService.MovingBetweenLock.IsLocked())
                return MB.InputService.WasTriggered(MB.InputConfig.MoveToNextBuilding);
            return false;
        }

        private void UpdateWorkersPanel()
        {
            // Unity's object-to-bool conversion treats a missing or destroyed workers panel as
            // false.
            if (!workersPanel)
                return;

            // Checked every frame: the workers panel shows only once it is initialized and the
            // building is finished.
            if (!workersPanel.Initilized() || !currentBuilding.BuildingState.finished)
            {
                workersPanel.Hide();
                return;
            }

            workersPanel.Show();
        }

        private void StartButtons()
        {
            prevButton.AddCallback(ShowPrev);
            nextButton.AddCallback(ShowNext);
        }

        private void SetUpMovingBetweenButtons()
        {
            // The prev and next buttons and the counter appear or hide together. The counter
            // reads, for example, "(2/5)", from the show index and the aggregated amount for the
            // model.
            bool show = GameMB.ConstructionService.CanMoveBetween(currentBuilding.BuildingModel);

            prevButton.SetActive(show);
            nextButton.SetActive(show);
            amountText.SetActive(show);

            if (!show)
                return;

            amountText.text = $"({GameMB.ConstructionService.GetShowIndex(currentBuilding)}/{GameMB.ConstructionService.GetAggregatedAmount(currentBuilding.BuildingModel)})";
        }

        private void ShowNext()
        {
            GameMB.ConstructionService.ShowNext(currentBuilding.BuildingModel.Name, currentBuilding.Id);
        }

        private void ShowPrev()
        {
            GameMB.ConstructionService.ShowPrev(currentBuilding.BuildingModel.Name, currentBuilding.Id);
        }

        private void PrepareForEvents()
        {
            // Only finished events for this panel's current building, while the panel is active,
            // are handled.
            GameMB.GameBlackboardService.BuildingFinished
                .Where(b => IsActive() && b == currentBuilding)
                .Subscribe(OnBuildingFinished)
                .AddTo(this);
        }

        private void PrepareForConflictingModes()
        {
            // Only fire mode turning on is handled: it closes the panel when a preview is open.
            GameMB.ModeService.FireMode
                .Where(isOn => isOn)
                .Subscribe(OnOtherModesStart)
                .AddTo(this);
        }

        private void OnOtherModesStart()
        {
            if (currentPreview != null)
            {
                Hide();
            }
        }

        private void PlayShowSound()
        {
            MB.SoundsManager.PlaySoundEffect(MB.Sounds.BuildingPanelShow);
        }

        private void PlayHideSound()
        {
            MB.SoundsManager.PlaySoundEffect(MB.Sounds.BuildingPanelHide);
        }

        private void PlayBackgroundSound()
        {
            SoundModel backgroundSound = GetBackgroundSound();
            // Captures the building so the loop's stop check compares against the building the
            // sound started for.
            Building playedFor = currentBuilding;

            // No looped sound plays for an unfinished building or when there is no background
            // sound.
            if (backgroundSound == null || !playedFor.BuildingState.finished)
                return;

            MB.SoundsManager.PlayLoopedSoundEffect(backgroundSound, () => ShouldStopBackgroundSound(playedFor));
        }

        private bool ShouldStopBackgroundSound(Building playedFor)
        {
            // The loop stops once the panel is destroyed, the preview closes or a different
            // building is shown.
            return Destroyed || currentPreview == null || playedFor != currentBuilding;
        }

        private void FireShowEvents()
        {
            GameMB.GameBlackboardService.OnBuildingPanelShown.OnNext(currentBuilding);
        }

        private void FireHideEvents()
        {
            GameMB.GameBlackboardService.OnBuildingPanelClosed.OnNext(currentBuilding);
        }

        protected bool ShouldEnableEffectsPanel()
        {
            return effectsPanel.ShouldBeActive(currentBuilding);
        }

        private void UpdatePosition()
        {
            // Matches the panel's height to the content's rect height and keeps its width. The
            // approximate comparison avoids writing the size every frame when the two already
            // match.
            if (!Mathf.Approximately(RectTransform.sizeDelta.y, content.GetRectTransform().rect.size.y))
            {
                RectTransform.sizeDelta = new(RectTransform.sizeDelta.x, content.GetRectTransform().rect.size.y);
            }
        }

        /// <summary>
        /// Subclasses can override this to choose another background sound. By default the
        /// building's view provides it.
        /// </summary>
        protected virtual SoundModel GetBackgroundSound()
        {
            return currentBuilding.BuildingView.PanelBackgroundSound;
        }

        protected override void EditorSetUp()
        {
            base.EditorSetUp();

            EnsureComponent(content, out content, "Content");
            this.EnsureComponent(upgradesPanel, out upgradesPanel, "Content/UpgradesPanel");
            this.EnsureComponent(effectsPanel, out effectsPanel, "Content/EffectsPanel");
            this.EnsureComponent(constructionPanel, out constructionPanel, "Content/ConstructionPanel");
            this.EnsureComponent(workersPanel, out workersPanel, "Content/WorkersPanel");

            this.EnsureComponent(nameText, out nameText, "Content/MainPanel/Name");
            this.EnsureComponent(descText, out descText, "Content/MainPanel/DescContainer/Desc");
            this.EnsureComponent(label, out label, "Content/MainPanel/Label");
            this.EnsureComponent(amountText, out amountText, "Content/MainPanel/AmountText");
            this.EnsureComponent(specializationText, out specializationText, "Content/MainPanel/SpecText/Text");
            this.EnsureComponent(nextButton, out nextButton, "Content/MainPanel/NextButton");
            this.EnsureComponent(prevButton, out prevButton, "Content/MainPanel/PrevButton");
            this.EnsureComponent(moveButton, out moveButton, "Content/MainPanel/MoveButton");
            this.EnsureComponent(sleepButton, out sleepButton, "Content/MainPanel/SleepButton");
            this.EnsureArray(specializationIcons, out specializationIcons);

            this.EnsureArray(layoutGroups, out layoutGroups);
        }
    }
}
