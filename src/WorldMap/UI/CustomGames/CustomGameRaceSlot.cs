/*
 * One toggle-button slot for a race in the custom-game race picker. SetUp stores the race plus two
 * callbacks from the owning panel, sets the toggle and icon, and activates the slot. A click
 * forwards the race to the panel, and Update re-asks the panel every frame whether the toggle may
 * be used. Hovering shows the shared ModelTooltip for the race, and leaving hides it.
 */
using Rendania.Model;
using Rendania.Services;
using Rendania.View;
using Rendania.View.UI;
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Rendania.WorldMap.UI.CustomGames {

    public class CustomGameRaceSlot : MB {

        [SerializeField] ToggleButton toggle;
        [SerializeField] TooltipTrigger tooltipTrigger;
        [SerializeField] Image icon;

        RaceModel model;
        Action<RaceModel> onClicked;
        /// <summary>
        /// Supplied by the panel. It returns whether this race may currently be clicked, which
        /// depends on how many races are already picked.
        /// </summary>
        Func<RaceModel, bool> interactableFunc;

        void Start() {
            StartTooltipTrigger();
        }

        void StartTooltipTrigger() {
            tooltipTrigger
                .OnPointerEnter
                .Subscribe(_ => OnPointerEnter())
                .AddTo(this);

            tooltipTrigger
                .OnPointerExit
                .Subscribe(_ => OnPointerExit())
                .AddTo(this);
        }

        /// <summary>
        /// isPicked only sets the toggle's starting state. Afterwards the panel's own pick list
        /// decides what counts as picked.
        /// </summary>
        public void SetUp(
            RaceModel model,
            bool isPicked,
            Action<RaceModel> onClicked,
            Func<RaceModel, bool> interactableFunc) {
            this.model = model;
            this.onClicked = onClicked;
            this.interactableFunc = interactableFunc;
            SetUpToggle(isPicked);
            SetUpIcon();
            SetActive(true);
        }

        void SetUpIcon() {
            icon.sprite = model.icon;
        }

        void SetUpToggle(bool isPicked) {
            toggle.SetUp(isPicked, OnToggleClicked);
        }

        void OnPointerEnter() {
            // Shows the race name, its full description and its icon, anchored at this slot's
            // RectTransform. The same RectTransform is passed to Hide on exit.
            MB.TooltipsService.Get<ModelTooltip>()
                .Show(
                    RectTransform,
                    model.displayName.Text,
                    model.GetFullDescription(true, false),
                    model.icon
                );
        }

        void OnPointerExit() {
            MB.TooltipsService.Get<ModelTooltip>().Hide(RectTransform);
        }

        /// <summary>
        /// isOn is ignored: the panel toggles the race in its own list, so the toggle's state is
        /// not the source of truth.
        /// </summary>
        void OnToggleClicked(bool isOn) {
            onClicked(model);
        }

        /// <summary>
        /// model is null until SetUp runs, so this guard keeps interactableFunc from being called
        /// too early. Polling every frame lets unpicked slots lock as soon as the pick cap is
        /// reached, without the panel notifying them.
        /// </summary>
        void Update() {
            if (model == null) {
                return;
            }
            toggle.SwitchButton(interactableFunc(model));
        }

        void EditorSetUp() {
            this.EnsureComponent(ref tooltipTrigger);
            this.EnsureComponent(ref toggle);
            this.EnsureComponent(ref icon, "Icon");
        }


    }
}
