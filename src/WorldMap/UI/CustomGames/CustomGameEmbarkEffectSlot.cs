/*
 * Shows one embark effect as a slot that can be toggled. SetUp stores the effect, its picked state
 * and a click callback, then draws the effect, sets its highlight and shows the slot. Each click
 * flips the local flag, updates the highlight and reports the effect to the owning panel, which
 * keeps the actual picked list.
 */
using System;
using Rendania.Model;
using Rendania.View;
using Rendania.View.HUD;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI.CustomGames
{
    public class CustomGameEmbarkEffectSlot : MB, ISlot
    {
        [SerializeField] private Button button;
        [SerializeField] private EffectSlot slot;
        [SerializeField] private UIHighlight highlight;

        private EffectModel model;
        private bool isPicked;
        private Action<EffectModel> onClicked;

        private void Start()
        {
            StartButtons();
        }

        private void StartButtons()
        {
            button.AddCallback(OnClick);
        }

        public void SetUp(EffectModel model, bool isPicked, Action<EffectModel> onClicked)
        {
            this.model = model;
            this.isPicked = isPicked;
            this.onClicked = onClicked;

            SetUpSlot();
            SetUpHighlight();

            SetActive(true);
        }

        private void SetUpSlot()
        {
            slot.SetUp(model);
        }

        private void SetUpHighlight()
        {
            // Setup uses the forced highlight variant, while clicks use SwitchHighlight.
            highlight.SwitchForceHighlight(isPicked);
        }

        private void OnClick()
        {
            // The local flag only drives the highlight. The callback passes the effect and not the
            // new state, so the owner must toggle its own list to stay in step.
            isPicked = !isPicked;

            highlight.SwitchHighlight(isPicked);
            onClicked(model);
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(button, out button);
            this.EnsureComponent(slot, out slot);
            this.EnsureComponent(highlight, out highlight, "Highlight");
        }
    }
}
