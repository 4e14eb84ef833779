/*
 * Drives the popup where the player picks one building from the current reputation-reward pick. A
 * PickPopupRequested event from the reputation rewards service triggers Show. Show validates the
 * options, fills one slot per current pick, sets the reroll price, the description and the poll
 * panel, then animates in. Picking a building reports it to the service, then either refills the
 * same popup while rewards remain to collect or hides it. Rerolling asks the service for new
 * options and rebuilds the slots, the price and the poll panel.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.Model.State;
using Rendania.View.Popups;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD
{
    public class ReputationRewardsPopup : Popup
    {
        [SerializeField] Button hideButton;
        [SerializeField] Button rerollButton;
        [SerializeField] GoodSlot rerollPrice;
        [SerializeField] TextTyper textTyper;
        [SerializeField] ReputationRewardsPollPanel pollPanel;

        [SerializeField] List<ReputationRewardSlot> slots;

        protected override void Start()
        {
            StartButton();
            PrepareForEvents();
            base.Start();
        }

        void StartButton()
        {
            hideButton.AddCallback(Hide);
            rerollButton.AddCallback(Reroll);
        }

        /// <summary>
        /// AddTo(this) ties the subscription's lifetime to this component, so it is disposed when
        /// the component is destroyed.
        /// </summary>
        void PrepareForEvents() =>
            GameMB.ReputationRewardsService.PickPopupRequested.Subscribe(_ => Show()).AddTo(this);

        void Show()
        {
            // Validation runs before SetUpSlots, so the slots are built from the options as they
            // stand after it.
            ValidatePicks();
            SetUpSlots();
            SetUpPriceSlot();
            SetUpDesc();
            SetUpPollPanel();
            AnimateShow();
            // Update is also called directly here, so the reroll button's interactable state is
            // set at once instead of on the next frame. The check inside returns early if the
            // content is not active in the hierarchy.
            Update();
        }

        private void SetUpPollPanel() => pollPanel.SetUp();

        void ValidatePicks() => GameMB.ReputationRewardsService.ValidateCurrentOptions();

        void SetUpPriceSlot()
        {
            // The reroll button shows only when the meta perk enabling rerolls is set and no
            // tutorial is running. The price slot is filled either way.
            rerollButton.SetActive(MB.MetaStateService.Perks.reputationRewardsRerollEnabled && !IsAnyTutorial());
            rerollPrice.SetUp(GameMB.ReputationRewardsService.GetRerollPrice());
        }

        void SetUpDesc() {
            // Tutorial text is typed out over the popup's showing duration, with the destroy token
            // passed along. Otherwise the regular text is set at once.
            if (IsTutorialDesc()) {
                textTyper.TypeText(GetText("GameUI_ReputationRewardPopup_Desc_Tutorial"), GetShowingDuration(), GetDestroyToken()).Forget();
            } else {
                textTyper.SetRegularText(GetText("GameUI_ReputationRewardPopup_Desc"));
            }
        }

        /// <summary>
        /// True only in the first tutorial of the current biome while reputation is still exactly
        /// 0.
        /// </summary>
        bool IsTutorialDesc() => MB.TutorialService.IsFirstTutorial(GameMB.Biome) && GameMB.ReputationService.Reputation.Value == 0;

        void SetUpSlots()
        {
            // i is the index handed to each slot and, after the loop, the number of slots used,
            // which is what HideRest receives. For example, three picks fill slots 0 to 2 and
            // HideRest gets 3. The i++ sits among the SetUp arguments, after GetOrCreate has
            // already used i, so each slot gets its own index.
            var i = 0;
            foreach (var reward in GameMB.ReputationRewardsService.GetCurrentPicks())
                GetOrCreate(slots, i).SetUp(
                    MB.Settings.GetBuilding(reward.building),
                    reward.set,
                    i++,
                    IsPreviewSupported(reward.building),
                    OnBuildingPicked,
                    OnPreviewRequested);
            HideRest(slots, i);
        }

        void OnBuildingPicked(BuildingModel picked)
        {
            // The service records the pick before TryShowingNext reads RewardsToCollect, so the
            // count it checks already includes this pick.
            GameMB.ReputationRewardsService.RewardPicked(picked);
            TryShowingNext();
        }

        void TryShowingNext()
        {
            // While rewards remain, the popup stays open and is refilled for the next pick,
            // without the validation step or the show animation that Show runs.
            if (GameMB.ReputationRewardsService.RewardsToCollect.Value > 0)
            {
                SetUpSlots();
                SetUpPriceSlot();
                SetUpPollPanel();
                Update();
                return;
            }

            Hide();
        }

        protected override GameObject GetMainParent() => content.gameObject;

        /// <summary>
        /// Runs every frame as a Unity message and is also called directly after setup. It
        /// refreshes affordability only while the content is active in the hierarchy.
        /// </summary>
        void Update()
        {
            if (!GetMainParent().activeInHierarchy)
                return;

            UpdateRerollButton();
        }

        void UpdateRerollButton() =>
            rerollButton.interactable = GameMB.ReputationRewardsService.CanAffordReroll();

        void Reroll()
        {
            // After a reroll, the button's affordability is refreshed by the next Update.
            GameMB.ReputationRewardsService.Reroll();
            SetUpSlots();
            SetUpPriceSlot();
            SetUpPollPanel();
        }

        /// <summary>
        /// Only workshop and institution models allow a preview; the slot receives the result as a
        /// flag.
        /// </summary>
        bool IsPreviewSupported(string building)
        {
            var model = MB.Settings.GetBuilding(building);
            return model is WorkshopModel || model is InstitutionModel;
        }

        /// <summary>
        /// Preview requests go out on the blackboard's OnBuildingPreviewRequested stream, carrying
        /// the slot's model.
        /// </summary>
        void OnPreviewRequested(ReputationRewardSlot slot) =>
            MB.BlackboardService.OnBuildingPreviewRequested.OnNext(slot.GetModel());

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureArray(slots, out slots);
            this.EnsureComponent(hideButton, out hideButton, "Content/HideButton");
            this.EnsureComponent(rerollButton, out rerollButton, "Content/RerollButton");
            this.EnsureComponent(rerollPrice, out rerollPrice, "Content/RerollButton/GoodSlot");
            this.EnsureComponent(textTyper, out textTyper, "Content/Dialogue/Label");
            this.EnsureComponent(pollPanel, out pollPanel, "Content/PollPanel");
        }
    }
}
