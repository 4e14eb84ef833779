/*
 * Shows a workshop's rainpunk panel over the building with its name, its water icon, and either an
 * unlock button priced from the workshop model or one slot per engine once unlocked. SetUp
 * refreshes everything from the workshop's state, and UpdateContent switches between the two
 * layouts by toggling the button and slots and resizing the content. The button callback is wired
 * once in Start; a click unlocks rainpunk on the workshop, plays a sound and switches the layout.
 */
using System.Collections.Generic;
using Rendania.Buildings.UI.Rainpunk;
using Rendania.Services;
using Rendania.View;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rendania.Buildings.UI {
    public class BuildingRainpunkOverlay : GameMB, IPointerEnterHandler {

        /// <summary>
        /// Content heights for the two layouts: defaultHeight fits the engine slots once unlocked,
        /// and lockedHeight fits only the unlock button.
        /// </summary>
        [Header("Settings")]
        [SerializeField] float defaultHeight = 45;
        [SerializeField] float lockedHeight = 22;

        [SerializeField] TMP_Text nameText;
        [SerializeField] Image waterIcon;
        [SerializeField] Button unlockButton;
        [SerializeField] GameObject slotsParent;
        [SerializeField] RectTransform content;
        [SerializeField] TMP_Text unlockCounter;
        [SerializeField] List<EnginePanel> engineSlots;

        Workshop workshop;

        void Start() {
            StartButtons();
        }

        void StartButtons() {
            unlockButton.AddCallback(Unlock);
        }

        public void SetUp(Workshop workshop) {
            this.workshop = workshop;
            UpdatSlots();
            UpdateHeader();
            UpdatePosition();
            UpdateWater();
            UpdateButton();
            UpdateContent();
            SetActive(true);
        }

        void UpdatSlots() {

            // Engine slots are filled only after rainpunk is unlocked; while it is locked,
            // UpdateContent hides the slots parent.
            if(!IsUnlocked()) {
                return;
            }

            int index = 0;
            foreach(var model in workshop.model.rainpunk.engines) {
                // Engine models and engine states are paired by position. GetOrCreate reads index
                // before state.engines[index++] reads it and then advances it, so slot 0 gets
                // engine state 0 with model 0, and so on.
                this.GetOrCreate(engineSlots, index).SetUp(workshop, workshop.state.engines[index++], model);
            }
            this.HideRest(engineSlots, index);

        }

        void UpdateHeader() {
            nameText.text = workshop.DisplayName;
        }

        public void Hide() {
            SetActive(false);
        }

        public void OnPointerEnter(PointerEventData eventData) {
            transform.SetAsLastSibling();
        }

        void UpdatePosition() {
            transform.position = RectUtils.WorldToCanvasPos(GameMB.GameController.OverlayCamera, GameMB.GameController.HUD, workshop.Center);
        }

        void UpdateWater() {
            waterIcon.sprite = workshop.GetWaterType().roundIcon;
        }

        bool IsUnlocked() {
            return workshop.state.rainpunkUnlocked;
        }

        void UpdateButton() {

            // Once rainpunk is unlocked the button is hidden, so its price text and interactable
            // flag are left as they were.
            if(IsUnlocked()) {
                return;
            }

            // The button can be pressed only when the main storage holds the full unlock price.
            unlockButton.interactable = GameMB.StorageService.Main.IsAvailable(workshop.model.rainpunk.unlockPrice);
            unlockCounter.text = GetText("GameUI_RainpunkPanel_UnlockButton", workshop.model.rainpunk.unlockPrice.ToIconString());

        }

        void UpdateContent() {
            unlockButton.SetActive(!IsUnlocked());
            slotsParent.SetActive(IsUnlocked());
            content.SetHeight(IsUnlocked() ? defaultHeight : lockedHeight);
        }

        void Unlock() {
            workshop.UnlockRainpunk();
            MB.SoundsManager.PlaySoundEffect(MB.Sounds.RainpunkUnlock);
            UpdateContent();
        }

        protected virtual void EditorSetUp() {
            this.EnsureComponent(ref content, "Content");
            this.EnsureComponent(ref nameText, "Content/Header");
            this.EnsureComponent(ref waterIcon, "Content/Icon");
            this.EnsureComponent(ref slotsParent, "Content/Slots");
            this.EnsureComponent(ref unlockButton, "Content/UnlockButton");
            this.EnsureComponent(ref unlockCounter, "Content/UnlockButton/Text");
            this.EnsureArray(ref engineSlots);
        }

    }
}
