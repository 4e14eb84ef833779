/*
 * Tooltip describing one race. SetUp must be called first: it stores the race, sets the icon,
 * plural name and full description, and records the rect's height. Show refreshes the population
 * and default-profession counters from VillagersService on every call, then animates in relative
 * to the given slot. Hide closes it at once through ForceHide. The delay before showing comes from
 * the race-slot entry of the tooltip config.
 */
using DG.Tweening;
using Rendania.Model;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD
{
    public class RaceSlotTooltip : Tooltip
    {
        [Header("Refs")]
        [SerializeField] private Image icon;
        [SerializeField] private RectTransform rt;
        [SerializeField] private TMP_Text nameText;
        [SerializeField] private TMP_Text populationCounter;
        [SerializeField] private TMP_Text defaultProfessionCounter;
        [SerializeField] private TMP_Text descText;

        private RaceModel race;
        /// <summary>
        /// Height of rt as captured in SetUp.
        /// </summary>
        private float baseSize;

        public void SetUp(RaceModel race)
        {
            this.race = race;
            SetUpIcon();
            SetUpStaticTexts();
            SetUpSize();
        }

        public void Show(RectTransform slot)
        {
            // Counters are re-read on each show because villager numbers change during play,
            // unlike the name, icon and description set once in SetUp.
            SetUpDynamicTexts();
            AnimateShow(slot);
        }

        public void Hide()
        {
            ForceHide();
        }

        private void SetUpDynamicTexts()
        {
            // Both counters are looked up by the race's Name string, not by the model object.
            populationCounter.text = VillagersService.GetRaceAmount(race.Name).ToString();
            defaultProfessionCounter.text = VillagersService.GetDefaultProfessionAmount(race.Name).ToString();
        }

        private void SetUpIcon()
        {
            icon.sprite = race.icon;
        }

        private void SetUpStaticTexts()
        {
            nameText.text = race.pluralName.Text;
            descText.text = race.GetFullDescription(true, false);
        }

        private void SetUpSize()
        {
            // Reads sizeDelta.y, so this is the rect's height offset at setup time.
            baseSize = rt.sizeDelta.y;
        }

        protected override float GetShowDelay()
        {
            return Settings.tooltipsConfig.raceSlotDelay;
        }

        /// <summary>
        /// Binds each serialized reference to the named child path; renaming children in the
        /// hierarchy requires matching changes here.
        /// </summary>
        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent(ref rt);
            this.EnsureComponent(ref icon, "IconParent/Icon");
            this.EnsureComponent(ref nameText, "Name");
            this.EnsureComponent(ref descText, "Desc");
            this.EnsureComponent(ref populationCounter, "Population/Counter");
            this.EnsureComponent(ref defaultProfessionCounter, "Workers/Counter");
        }
    }
}
