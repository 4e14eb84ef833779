/*
 * Radial menu for choosing a race for a building. SetUp stores the building, allowed races and
 * callbacks, lays out one slot per race from settings around a circle, and shows the removal
 * button only when a removal callback exists. It then registers with the back service and pops the
 * menu in with a scale tween. A pick must pass a short cooldown and the allowed check before the
 * callback runs and the menu hides. The hide button, a right click, Back and a successful pick or
 * removal all end in Hide.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Rendania.Model;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Buildings.UI
{
    public class RacesMenu: GameMB, IBackable
    {
        [Header("Settings")]
        [SerializeField] float slotsRadius = 80f;
        /// <summary>
        /// The pop-in lasts 1/showSpeed seconds, so 4 gives 0.25 s.
        /// </summary>
        [SerializeField] float showSpeed = 4f;
        [SerializeField] Ease ease = Ease.OutElastic;

        [SerializeField] Button removalButton;
        [SerializeField] Button hideButton;
        [SerializeField] List<RacesMenuSlot> slots;

        Building building;
        RaceModel[] allowedRaces;
        Action<RaceModel> callback;
        Action removalCallback;
        /// <summary>
        /// Unscaled time of the last accepted pick, used by IsOnCooldown.
        /// </summary>
        float lastClick;


        void Start()
        {
            removalButton.AddCallback(RemoveClicked);
            hideButton.AddCallback(Hide);
        }


        public void SetUp(Building building, RaceModel[] allowedRaces, Vector3 position, Action<RaceModel> callback, Action removalCallback)
        {
            this.building = building;
            this.allowedRaces = allowedRaces;
            this.callback = callback;
            this.removalCallback = removalCallback;

            SetUpSlots();
            SetUpRemovalButton();
            RegisterBack();
            Show(position);
        }


        void SetUpRemovalButton()
        {
            removalButton.SetActive(removalCallback != null);
        }


        void SetUpSlots()
        {
            int count = 0;
            foreach (RaceModel r in MB.Settings.Races)
            {
                // Arguments are evaluated left to right, so GetOrCreate and the index both get the
                // same count before it is incremented.
                SetUpSlot(this.GetOrCreate(slots, count), r, count++);
            }

            this.HideRest(slots, count);
        }


        void SetUpSlot(RacesMenuSlot slot, RaceModel race, int index)
        {
            // Positions are spread over all races, revealed or not, so a hidden race leaves its
            // spot on the circle showing the empty marker.
            slot.GetRectTransform().anchoredPosition = GetPositionFor(index, Settings.Races.Length);
            if (!RacesService.IsRevealed(race))
            {
                slot.Hide();
                return;
            }

            slot.SetUp(building, race, CanBePicked(race), OnClicked);
        }


        bool CanBePicked(RaceModel race)
        {
            // A race can be picked only if it is in allowedRaces and its default profession amount
            // is above zero.
            return allowedRaces.Contains(race) && VillagersService.GetDefaultProfessionAmount(race.Name) > 0;
        }


        Vector2 GetPositionFor(int index, int maxSlots)
        {
            // Angle 0 is straight up and angles grow clockwise. With 4 races and radius 80, index
            // 0 sits at (0, 80) and index 1 at (80, 0).
            float angle = index * Mathf.PI * 2f / maxSlots;
            return new Vector2(Mathf.Sin(angle) * slotsRadius, Mathf.Cos(angle) * slotsRadius);
        }


        void Show(Vector3 position)
        {
            transform.position = position;
            SetActive(true);
            // The scale is reset to zero before tweening, so every showing starts from nothing.
            transform.localScale = Vector3.zero;
            transform.DOScale(1f, 1f / showSpeed).SetEase(ease);
        }


        public void Hide()
        {
            UnregisterBack();
            SetActive(false);
        }


        void LateUpdate()
        {
            // A raw right-button press closes the menu.
            if (InputService.GetMouseButtonDownRaw(1))
            {
                Hide();
            }
        }


        void OnClicked(RacesMenuSlot pick)
        {
            if (IsOnCooldown())
            {
                return;
            }

            // A click on a race that can't be picked plays the failure sound and leaves the menu
            // open.
            if (!CanBePicked(pick.GetRace()))
            {
                PlayFailedClickSound();
                return;
            }

            // Stamped before the callback, so the cooldown also covers clicks made during it.
            lastClick = Time.unscaledTime;
            callback(pick.GetRace());
            Hide();
        }


        void RegisterBack()
        {
            BackableService.Register(this);
        }


        void UnregisterBack()
        {
            BackableService.Unregister(this);
        }


        void RemoveClicked()
        {
            removalCallback();
            Hide();
        }


        void IBackable.Back()
        {
            Hide();
        }


        bool IsOnCooldown()
        {
            // For example, after a pick at 10.0 s, clicks before 10.1 s are ignored.
            return Time.unscaledTime < lastClick + 0.1f;
        }


        protected virtual void EditorSetUp()
        {
            this.EnsureComponent(hideButton, out hideButton, "InputBG");
            this.EnsureComponent(removalButton, out removalButton, "NoneIcon");
            this.EnsureArray(slots, out slots);
        }
    }
}
