/*
 * Row for one fuel good in the hearth panel. It holds a good slot, a burning time from the effects
 * service formatted as minutes and seconds, a checkmark showing whether HearthService allows
 * burning the good, a priority panel, and two particles that show the row moving. SetUp fills
 * every part and activates the row. The toggle flips the allowed flag by good name and redraws the
 * checkmark. The priority panel gets the same callback the row was given, so priority changes go
 * straight to the owner of that callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Rendania.Model;
using Rendania.View.HUD;

namespace Rendania.Buildings.UI
{
    public class HearthFuelSlot : GameMB
    {
        public GoodModel Model => model;

        [SerializeField] GoodSlot goodSlot;
        [SerializeField] TMP_Text timeText;
        [SerializeField] Button toggleButton;
        [SerializeField] GameObject toggleCheckmark;
        [SerializeField] HearthFuelPrioPanel prioPanel;

        [SerializeField] ParticleSystem slotLeftParticle;
        [SerializeField] ParticleSystem slotRightParticle;

        GoodModel model;
        Action<GoodModel> changeCallback;

        void Start()
        {
            // The listener is added once in Start, so repeated SetUp calls do not stack click
            // handlers.
            toggleButton.onClick.AddListener(ToggleClicked);
        }

        public void SetUp(GoodModel model, Action<GoodModel> changeCallback)
        {
            this.model = model;
            this.changeCallback = changeCallback;
            SetUpToggle();
            SetUpGood();
            SetUpTime();
            SetUpPrio();
            SetActive(true);
        }

        void SetUpTime() => timeText.text = MB.RichTextService.GetMinSecTimer(GameMB.EffectsService.GetBurningTime(model));

        void SetUpToggle() => toggleCheckmark.SetActive(GameMB.HearthService.CanBeBurned(model.Name));

        void SetUpGood() => goodSlot.SetUp(new Good(model.Name));

        void ToggleClicked()
        {
            // The flag is flipped first, then the checkmark is redrawn from the service's new
            // value.
            OnToggleClicked();
            SetUpToggle();
        }

        /// <summary>
        /// Reads the current flag for the good's name and writes its negation.
        /// </summary>
        void OnToggleClicked() => GameMB.HearthService.SetCanBeBurned(model.Name, !GameMB.HearthService.CanBeBurned(model.Name));

        void SetUpPrio() => prioPanel.SetUp(model, changeCallback);

        /// <summary>
        /// Called by the row's owner to play the moving particle and sound.
        /// </summary>
        public void ShowMovedLeftParticle()
        {
            slotLeftParticle.Restart(true);
            MB.SoundsManager.PlaySoundEffect(MB.Sounds.RecipeSlotMoved);
        }


        public void ShowMovedRightParticle()
        {
            slotRightParticle.Restart(true);
            MB.SoundsManager.PlaySoundEffect(MB.Sounds.RecipeSlotMoved);

        }


        void EditorSetUp()
        {
            this.EnsureComponent(toggleButton, out toggleButton, "Toggle");
            this.EnsureComponent(timeText, out timeText, "Time");
            EnsureComponent(toggleCheckmark, out toggleCheckmark, "Toggle/Checkmark");
            this.EnsureComponent(goodSlot, out goodSlot, "Slots/GoodSlot");
            this.EnsureComponent(prioPanel, out prioPanel, "PrioPanel");
            this.EnsureComponent(slotLeftParticle, out slotLeftParticle, "ParticleRight");
            this.EnsureComponent(slotRightParticle, out slotRightParticle, "ParticleLeft");
        }

    }
}
