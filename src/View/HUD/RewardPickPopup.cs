/*
 * Drives the cornerstone reward popup, which opens on the game blackboard's
 * OnRewardsPopupRequested event. Show resolves a view configuration for the NPC dialogue, fills
 * one slot per effect option of the current pick, and sets the reroll count and the decline good.
 * It then announces OnCornerstonesPopupShown before animating in. Picking an effect or skipping
 * logs the calendar date, passes the choice to the cornerstones service (null for a skip) and
 * hides. Rerolling rebuilds only the slots and the reroll text.
 */
using System.Collections.Generic;
using Rendania.Model;
using Rendania.Model.Effects;
using Rendania.Model.State;
using Rendania.Model.ViewsConfigurations;
using Rendania.View.Popups;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD
{
    public class RewardPickPopup : Popup
    {
        [SerializeField] Button skipButton;
        [SerializeField] Button closeButton;
        [SerializeField] Button rerollButton;
        [SerializeField] TMP_Text rerollText;
        [SerializeField] TMP_Text nameText;
        [SerializeField] TMP_Text dialogueText;
        [SerializeField] Image dialogueIcon;
        [SerializeField] GoodSlot declineGoodSlot;
        [SerializeField] RewardsPickPollPanel pollPanel;
        [SerializeField] CornerstonesViewConfiguration defaultConfiguration;

        [SerializeField] List<RewardPickSlot> slots;

        private CornerstonesViewConfiguration configuration;
        /// <summary>
        /// Each access asks the service again, so the slots and configuration are read from the
        /// pick as it stands, including right after a reroll.
        /// </summary>
        private RewardPickState State => GameMB.CornerstonesService.GetCurrentPick();

        protected override void Start()
        {
            base.Start();
            StartButton();
            PrepareForRequests();
        }

        void StartButton()
        {
            closeButton.AddCallback(Hide);
            skipButton.AddCallback(Skip);
            rerollButton.AddCallback(Reroll);
        }

        void PrepareForRequests()
        {
            GameMB.GameBlackboardService.OnRewardsPopupRequested.Subscribe(_ => Show()).AddTo(this);
        }

        void Show()
        {
            // Configuration is resolved first because SetUpDialogue reads it at the end of Show.
            SetUpViewConfiguration();
            SetUpSlots();
            SetUpReroll();
            SetUpDeclineButton();
            SetUpPollPanel();
            SetUpDialogue();

            DispatchShowEvent();
            AnimateShow();
        }

        void SetUpViewConfiguration()
        {
            // When the pick's viewConfiguration IsNone, the serialized default is used; otherwise
            // settings supply the configuration named by that id.
            configuration = State.viewConfiguration.IsNone()
                ? defaultConfiguration
                : MB.Settings.GetCornerstonesViewConfiguration(State.viewConfiguration);
        }

        void SetUpDialogue()
        {
            nameText.SetText(configuration.npcName);
            dialogueText.SetText(configuration.npcDialogue);
            dialogueIcon.sprite = configuration.npcIcon;
        }

        void SetUpReroll()
        {
            // Rerolls left is read twice: once to enable the button when it is above zero, and
            // once for the count shown in brackets after the localized label, as in "label (2)".
            rerollButton.interactable = GameMB.CornerstonesService.GetRerollsLeft() > 0;
            rerollText.text = $"{GetText("GameUI_ReputationRewardPopup_RerollButton")} ({GameMB.CornerstonesService.GetRerollsLeft()})";
        }
        
        void SetUpDeclineButton() =>
            declineGoodSlot.SetUp(GameMB.Biome.seasons.seasonRewardsDeclineGood.ToGood());

        void SetUpPollPanel() => pollPanel.SetUp();
        
        void SetUpSlots()
        {
            // Each option is an effect id resolved through settings. i counts the filled slots,
            // and that count goes to HideRest.
            var i = 0;
            foreach (var reward in State.options)
                GetOrCreate(slots, i).SetUp(MB.Settings.GetEffect(reward), i++, OnRewardPicked);
            HideRest(slots, i);
        }

        void OnRewardPicked(EffectModel reward)
        {
            Log.Info($"[Cor] Cornerstone {reward.Name} picked in {GameMB.CalendarService.Year} {GameMB.CalendarService.Season} {GameMB.CalendarService.Quarter}");
            // The service receives the pick before Hide runs.
            GameMB.CornerstonesService.Pick(reward);
            Hide();
        }

        void Skip()
        {
            Log.Info($"[Cor] Cornerstone skipped in {GameMB.CalendarService.Year} {GameMB.CalendarService.Season} {GameMB.CalendarService.Quarter}");
            // A skip goes through the same Pick call as a chosen reward, with null in place of an
            // effect.
            GameMB.CornerstonesService.Pick(null);
            Hide();
        }

        void Reroll()
        {
            // Slots and the reroll count are rebuilt from the new pick state; the configuration
            // and dialogue stay as Show set them.
            GameMB.CornerstonesService.Reroll();
            SetUpSlots();
            SetUpReroll();
        }

        /// <summary>
        /// Fired before AnimateShow, so listeners get it as the popup starts to open.
        /// </summary>
        void DispatchShowEvent() => GameMB.GameBlackboardService.OnCornerstonesPopupShown.OnNext();

        protected override GameObject GetMainParent() => content.gameObject;

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent(skipButton, out skipButton, "Content/SkipButton");
            this.EnsureComponent(closeButton, out closeButton, "Content/HideButton");
            this.EnsureComponent(rerollButton, out rerollButton, "Content/RerollButton");
            this.EnsureComponent(rerollText, out rerollText, "Content/RerollButton/Text");
            this.EnsureComponent(pollPanel, out pollPanel, "Content/PollPanel");
            this.EnsureComponent(declineGoodSlot, out declineGoodSlot, "Content/SkipButton/GoodSlot");
            this.EnsureComponent(nameText, out nameText, "Content/Dialogue/Name");
            this.EnsureComponent(dialogueText, out dialogueText, "Content/Dialogue/Label");
            this.EnsureComponent(dialogueIcon, out dialogueIcon, "Content/Dialogue/Icon");
            this.EnsureArray(slots, out slots);
        }
    }
}
