/*
 * Manages the column of race slots and which race is picked, mirroring the choice into
 * GameBlackboardService.PickedRace. Once the game is ready, SetUp subscribes to scroll input and
 * race mode, ties the camera zoom lock to the picked race and fills one slot per race. A race is
 * picked by clicking a slot, by scrolling through the revealed races while one is picked, or by
 * RestoreLast when race mode starts with nothing picked, and ending race mode clears the pick.
 * ShowSlots and HideSlots slide the slot column in and out.
 */
using Rendania.Model;
using DG.Tweening;
using System;
using System.Linq;
using UniRx;
using UnityEngine;

namespace Rendania.View.HUD
{
    public class RacesHUD : GameMB
    {
        [Header("Animations")]
        [SerializeField] private float hiddenPos = -380;
        [SerializeField] private float shownPos = -8;
        [SerializeField] private float animSpeed = 3;
        [SerializeField] private Ease showEase = Ease.OutQuad;
        [SerializeField] private Ease hideEase = Ease.OutQuad;

        [SerializeField] RectTransform slotsParent;
        [SerializeField] Transform topEdgeAnchor;
        [SerializeField] VerticalLayout layout;
        [SerializeField] RacesHUDSlot[] slots;

        public ReactiveProperty<RaceModel> PickedRace => GameBlackboardService.PickedRace;

        RacesHUDSlot current;
        RacesHUDSlot last;

        void Start()
        {
            CallWhenGameReady(SetUp);
        }

        void SubscribeForScrollInput()
        {
            MB.InputService.OnScrollInput.Subscribe(OnScrollInput).AddTo(this);
        }

        void SubscribeForMode()
        {
            ModeService.RaceMode.Where(isOn => isOn).Subscribe(_ => OnModeStart()).AddTo(this);
            ModeService.RaceMode.Where(isOn => !isOn).Subscribe(_ => OnModeEnd()).AddTo(this);
        }

        void PrepareCameraLock()
        {
            // SkipLatestValueOnSubscribe ignores the value present at subscription, so only later
            // changes switch the lock: on for a non-null race, off when Cancel sets null.
            PickedRace.SkipLatestValueOnSubscribe().Subscribe(model => GameController.CameraController.ZoomLock.SwitchLock(this, model != null));
        }

        void OnModeStart()
        {
            if (PickedRace.Value == null)
                RestoreLast();
        }

        void OnModeEnd()
        {
            Cancel();
        }

        void SetUp()
        {
            SubscribeForScrollInput();
            SubscribeForMode();
            PrepareCameraLock();
            SetUpSlots();
        }

        public void ShowSlots()
        {
            slotsParent.anchoredPosition = new Vector2(hiddenPos, slotsParent.anchoredPosition.y);
            slotsParent.DOAnchorPosX(shownPos, 1 / animSpeed).SetEase(showEase);
            slotsParent.gameObject.SetActive(true);
        }

        void HideSlots()
        {
            foreach (RacesHUDSlot slot in slots)
                slot.HideRacePanelClicked();

            slotsParent.anchoredPosition = new Vector2(shownPos, slotsParent.anchoredPosition.y);
            slotsParent.DOAnchorPosX(hiddenPos, 1 / animSpeed).SetEase(hideEase).OnComplete(OnSlotsHideCompleted);
        }

        void OnSlotsHideCompleted()
        {
            slotsParent.gameObject.SetActive(false);
        }

        void SetUpSlots()
        {
            int usedSlots = 0;
            // slots needs at least one entry per race in RacesService.Races; each race's slot gets
            // callbacks for clicks and for rebuilding the layout.
            foreach (RaceModel race in RacesService.Races)
                slots[usedSlots++].SetUp(race, topEdgeAnchor, OnSlotClicked, RebuildSlots);

            this.HideRest(slots, usedSlots);
            RebuildSlots();
        }

        void RebuildSlots()
        {
            layout.Rebuild(slots);
        }

        void OnSlotClicked(RacesHUDSlot slot)
        {
            // Clicking the already picked slot does nothing, not even the sound or the mode
            // notification.
            if (slot == current)
                return;

            Unpick();
            Pick(slot);
            PlayPickSound();

            ModeService.RaceButtonClicked();
        }

        void Cancel()
        {
            Unpick();
            PickedRace.Value = null;
        }

        void Pick(RacesHUDSlot slot)
        {
            // The old slot is unpicked and remembered as last before the new one is picked and
            // published to PickedRace.
            current?.UnPick();

            last = current;
            current = slot;
            current.Pick();
            PickedRace.Value = slot.GetRaceModel();
        }

        void Unpick()
        {
            current?.UnPick();
            current = null;
        }

        public void RestoreLast()
        {
            ResotreLast();
        }

        void ResotreLast()
        {
            if (current != null)
                return;

            // With no remembered slot the first revealed race is used; First throws if there are
            // no revealed races or no slot holds that race.
            Pick(last == null ? GetFirst() : last);
        }

        RacesHUDSlot GetFirst()
        {
            return GetSlotFor(RacesService.ReaveledRaces.First());
        }

        void OnScrollInput(float input)
        {
            if (current == null)
                return;

            int currentIndex = RacesService.ReaveledRaces.IndexOf(current.GetRaceModel());
            // Negative input moves to the next revealed race and positive input to the previous
            // one, wrapping: with 4 revealed races, index 3 goes to Mod(4, 4) = 0 and index 0 goes
            // back to Mod(-1, 4) = 3.
            int targetIndex = input < 0 ? Mod(currentIndex + 1, RacesService.ReaveledRaces.Count) : Mod(currentIndex - 1, RacesService.ReaveledRaces.Count);
            Pick(GetSlotFor(RacesService.ReaveledRaces[targetIndex]));
        }

        RacesHUDSlot GetSlotFor(RaceModel race)
        {
            return slots.First(s => s.GetRaceModel() == race);
        }

        int Mod(int x, int m)
        {
            // C#'s % keeps the dividend's sign, so -1 % 4 is -1; adding m and taking % again
            // yields 3.
            return (x % m + m) % m;
        }

        void PlayPickSound()
        {
            MB.SoundsManager.PlaySoundEffect(current.GetRaceModel().avatarClickSound.GetSound());
        }

        #region EDITOR ONLY
        void EditorSetUp()
        {
            this.EnsureComponent(slotsParent, out slotsParent, "Slots", defaultSiblingIndex: 0);
            this.EnsureComponent(layout, out layout, "Slots", defaultSiblingIndex: 0);
            this.EnsureComponent(topEdgeAnchor, out topEdgeAnchor, "TopEdgeAnchor", defaultSiblingIndex: 0);
            this.EnsureArray(slots, out slots, null, 0);

            HideSlots();
        }
        #endregion
    }
}
