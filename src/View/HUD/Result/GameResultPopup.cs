/*
 * Polls the game objectives every update and shows an end-of-game popup when a win or loss is
 * flagged. Showing it locks time, registers it with the back service, plays a sound and picks
 * texts by win or loss, tutorial and sealed-biome state. The menu button marks the game finished,
 * saves all state and loads the world map. The continue button first asks for confirmation, then
 * saves, releases the time lock and destroys the popup so play resumes. A saved finished flag
 * keeps the polling from starting on later loads.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Rendania.Model.Configs;
using Rendania.Model.Sound;
using TMPro;
using Rendania.Buildings.UI;
using Rendania.View.Cam;
using Cysharp.Threading.Tasks;

namespace Rendania.View.HUD.Result
{
    public class GameResultPopup : Popups.Popup, IBackable
    {
        [SerializeField] Button menuButton;
        [SerializeField] Button continueButton;
        [SerializeField] TMP_Text headerText;
        [SerializeField] TMP_Text descText;
        [SerializeField] TMP_Text menuButtonText;
        [SerializeField] GameProgressionPanel progressionPanel;
        [SerializeField] DecisionPopup decisionPopup;
        [SerializeField] RectTransform resultRect;
        [SerializeField] GameObject sealedBiomeContent;

        [Header("Settings")]
        [SerializeField] float defaultResultLeft = 590;
        /// <summary>
        /// Left offset for the result rect in sealed biomes, used in place of defaultResultLeft.
        /// </summary>
        [SerializeField] float saledBiomeResultLeft = 650;

        /// <summary>
        /// Set by Show so SelfUpdate stops opening the popup once it is on screen.
        /// </summary>
        bool isShown;

        protected override void Start()
        {
            base.Start();
            StartButtons();
            // SetUp is deferred until the game is ready because it reads the objectives state.
            CallWhenGameReady(SetUp);
        }

        void SetUp()
        {
            // A game already saved as finished never starts polling, so the result popup doesn't
            // reappear after a reload.
            if (IsGameFinished()) return;

            SetUpUpdate(SelfUpdate, true);
        }

        void StartButtons()
        {
            menuButton.onClick.AddListener(() => BackToWorldMap().Forget());
            continueButton.onClick.AddListener(() => ContinueGame().Forget());
        }

        async UniTask BackToWorldMap()
        {
            // The active-game flag is cleared before the save, so the saved meta state records no
            // running game.
            MarkGameFinished();
            await Finish();
            MB.Controller.LoadWorldMap().Forget();
        }

        async UniTask ContinueGame()
        {
            // Declining the confirmation returns before anything is disabled or saved, leaving the
            // result popup fully usable.
            if (!await decisionPopup.Show(GetText("GameUI_BuildingRemovalPopup_Header"), GetText("GameUI_GameResult_Won_ContinuePopup_Description"))) return;

            await Finish();

            // Releasing the time lock and unregistering undo what BlockGame did in Show; the
            // object is then destroyed.
            TimeScaleService.Release(this, true);
            BackableService.Unregister(this);
            this.Hide();
            Destroy();
        }

        void SelfUpdate()
        {
            if (isShown) return;

            if (HasWon()) Show(true);
            if (HasLost()) Show(false);
        }

        bool HasWon()
        {
            return StateService.GameObjectives.hasWon;
        }

        bool HasLost()
        {
            return StateService.GameObjectives.hasLost;
        }

        void Show(bool hasWon)
        {
            isShown = true;
            BlockGame();
            SetUpContent(hasWon);
            SetUpProgression();
            PlayResultSound();
            SetUpDynamicTexts(hasWon);
            SetUpSealedBiomeContent();
            AnimateShow();
        }

        void BlockGame()
        {
            // The time lock is keyed to this popup, and the same key is passed to Release when
            // continuing.
            TimeScaleService.Lock(this, OnLockInput);
            BackableService.Register(this);
        }

        void SetUpContent(bool hasWon)
        {
            content.SetActive(true);
            // The continue button appears only on a win, outside ironman mode and outside
            // tutorials.
            continueButton.SetActive(ShouldContiniueButtonBeActive(hasWon));
        }

        bool ShouldContiniueButtonBeActive(bool hasWon)
        {
            return hasWon && !IsIronman && !TutorialService.IsAnyTutorial(Biome);
        }

        void SetUpDynamicTexts(bool hasWon)
        {
            // Until the main tutorial is finished, the menu button uses a tutorial-specific label.
            menuButtonText.text = GetText(TutorialService.IsMainFinished() ? "GameUI_GameResult_MenuButton" : "GameUI_GameResult_MenuButton_Tutorial");
            headerText.text = GetText(hasWon ? GetWonHeader() : GetLostHeader());
            descText.text = GetText(hasWon ? GetWonDesc() : GetLostDesc());
        }

        string GetWonHeader()
        {
            return GameSealService.IsSealedBiome() ? "GameUI_GameResult_Won_Seal_Header" : "GameUI_GameResult_Won_Header";
        }

        string GetLostHeader()
        {
            return GameSealService.IsSealedBiome() ? "GameUI_GameResult_Lost_Seal_Header" : "GameUI_GameResult_Lost_Header";
        }

        string GetWonDesc()
        {
            // The tutorial descriptions take precedence over the sealed-biome check; the first and
            // second tutorials each have their own text.
            if (TutorialService.IsFirstTutorial(Biome)) return "GameUI_GameResult_Won_Tutorial_Description";
            if (TutorialService.IsSecondTutorial(Biome)) return "GameUI_GameResult_Won_Tutorial2_Description";

            return GameSealService.IsSealedBiome() ? "GameUI_GameResult_Won_Seal_Description" : "GameUI_GameResult_Won_Description";
        }

        string GetLostDesc()
        {
            return GameSealService.IsSealedBiome() ? "GameUI_GameResult_Lost_Seal_Description" : "GameUI_GameResult_Lost_Description";
        }

        void SetUpSealedBiomeContent()
        {
            sealedBiomeContent.SetActive(GameSealService.IsSealedBiome());
            // Sealed biomes show extra content and move the result rect to the sealed offset: 650
            // instead of 590 with the default settings.
            resultRect.SetLeft(GameSealService.IsSealedBiome() ? saledBiomeResultLeft : defaultResultLeft);
        }

        void SetUpProgression()
        {
            progressionPanel.SetUp().Forget();
        }

        void OnLockInput()
        {
        }

        /// <summary>
        /// Back has an empty body, so back input does nothing while the popup is registered.
        /// </summary>
        public void Back() { }

        async UniTask Finish()
        {
            DisableButtons();
            await SaveProgress();
        }

        void MarkGameFinished()
        {
            MetaStateService.Gameplay.hasActiveGame = false;
        }

        void DisableButtons()
        {
            // Both buttons are disabled so neither can be clicked again during the save.
            continueButton.interactable = false;
            menuButton.interactable = false;
        }

        async UniTask SaveProgress()
        {
            // The finished flag is set before saving, so the saved state carries it and
            // IsGameFinished blocks the popup on the next load.
            StateService.GameObjectives.finished = true;
            // Only the game state save is awaited; the meta, world and profile saves are called
            // without waiting.
            await StateService.SaveState();
            MetaStateService.SaveState();
            WorldStateService.SaveState();
            ProfilesService.SaveProfiles();
        }

        bool IsGameFinished()
        {
            return StateService.GameObjectives.finished;
        }

        protected override GameObject GetMainParent() => content.gameObject;

        void PlayResultSound()
        {
            // HasWon is read again here, so any state without the won flag plays the lost sound.
            SoundsManager.PlaySoundEffect(HasWon() ? GetWinSound() : GetLostSound());
        }

        SoundModel GetWinSound()
        {
            return GameSealService.IsSealedBiome() ? Sounds.SealedBiomeWin : Sounds.GameWon;
        }

        SoundModel GetLostSound()
        {
            return GameSealService.IsSealedBiome() ? Sounds.SealedBiomeLost : Sounds.GameLost;
        }

        #region Editor

        protected override void EditorSetUp()
        {
            base.EditorSetUp();

            this.EnsureComponent(headerText, out headerText, path: "Content/Header");
            this.EnsureComponent(decisionPopup, out decisionPopup, path: "Content/DecisionPopup");
            this.EnsureComponent(descText, out descText, path: "Content/Desc");
            this.EnsureComponent(menuButton, out menuButton, path: "Content/Buttons/MenuButton");
            this.EnsureComponent(menuButtonText, out menuButtonText, path: "Content/Buttons/MenuButton/Text");
            this.EnsureComponent(continueButton, out continueButton, path: "Content/Buttons/ContinueButton");
            this.EnsureComponent(progressionPanel, out progressionPanel, path: "Content/ProgressionPanel");
            this.EnsureComponent(resultRect, out resultRect, path: "Content/Main/Result");

            // The sealed-biome content sits inside the result rect that SetUpSealedBiomeContent
            // moves.
            EnsureComponent(sealedBiomeContent, out sealedBiomeContent, path: "Content/Main/Result/SealedBiomeContent");
            
        }

        #endregion
    }
}
