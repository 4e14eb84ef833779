/*
 * Popup for a seal. Show stores the seal, fills part slots from the first uncompleted kit, sets up
 * the guardian and dialogue panels, plays the seal's background sound and animates in. Picking a
 * part is passed to the seal service's CompletePart. When the service's OnKitCompleted stream
 * fires, the panel closes if the whole seal is done, otherwise it redraws slots and dialogue for
 * the next kit. Instance is set in Start so other code can reach this popup.
 */
using System;
using System.Collections.Generic;
using Rendania.Buildings.UI.Edicts;
using Rendania.Model;
using Rendania.Model.Meta;
using Rendania.Services;
using Rendania.Services.Meta;
using Rendania.View.Popups;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Rendania.Buildings.UI.Seals
{
    public class SealPanel : Popup
    {
        [SerializeField] Button hideButton;
        [SerializeField] SealDialoguePanel dialoguePanel;
        [SerializeField] SealGuardianPanel guardianPanel;
        [SerializeField] List<PartSlot> slots;

        Seal seal;

        /// <summary>
        /// Assigned in Start, so it stays null until the popup has started.
        /// </summary>
        public static SealPanel Instance { get; private set; }


        protected override void Start()
        {
            base.Start();
            Instance = this;
            StartButtons();
            PrepareForEvents();
        }

        void PrepareForEvents()
        {
            // AddTo ties the subscription to this component, so it is disposed when the object is
            // destroyed.
            GameMB.GameSealService
                .OnKitCompleted
                .Subscribe(_ => OnKitCompleted())
                .AddTo(this);
        }

        void StartButtons()
        {
            hideButton.AddCallback(Hide);
        }

        public void Show(Seal seal)
        {
            this.seal = seal;
            SetUpSlots();
            SetUpGuardianPanel();
            SetUpDialogue();
            PlayBackgroundSound();
            AnimateShow();
        }

        void SetUpSlots()
        {
            // Slot i receives kit.orders[i], so the kit's orders need at least as many entries as
            // the model has parts.
            SealKitState kit = seal.GetFirstUncompletedKit();
            SealKitModel model = seal.GetModelFor(kit);
            int index = 0;
            foreach (SealPartModel item in model.parts)
            {
                GetOrCreate(slots, index)
                    .SetUp(item, kit.orders[index], index, OnPartPicked);
                index++;
            }

            HideRest(slots, index);
        }

        void OnPartPicked(int index)
        {
            // The kit is looked up again on each click instead of cached, so the pick goes to
            // whichever kit is first uncompleted at that moment.
            SealKitState kit = seal.GetFirstUncompletedKit();
            SealKitModel model = seal.GetModelFor(kit);
            GameMB.GameSealService.CompletePart(kit, model, index);
        }

        void SetUpGuardianPanel()
        {
            guardianPanel.SetUp(seal);
        }

        void SetUpDialogue()
        {
            dialoguePanel.SetUp(seal);
        }

        protected override GameObject GetMainParent() => content.gameObject;

        void OnKitCompleted()
        {
            // Completing the last kit closes the popup; otherwise the next kit's parts and
            // dialogue replace the old ones, and the guardian panel stays as Show set it up.
            if (seal.IsSealCompleted())
            {
                Hide();
                return;
            }

            SetUpSlots();
            SetUpDialogue();
        }

        void PlayBackgroundSound()
        {
            MB.SoundsManager.PlaySoundEffect(seal.view.PanelBackgroundSound);
        }

        protected override void EditorSetUp()
        {
            base.EditorSetUp();

            EnsureComponent(guardianPanel, out guardianPanel, path: "Content/GuardianPanel");
            EnsureComponent(dialoguePanel, out dialoguePanel, path: "Content/Dialogue With Title");
            EnsureComponent(hideButton, out hideButton, path: "Content/HideButton");
            EnsureArray(slots, out slots);
        }
    }
}
