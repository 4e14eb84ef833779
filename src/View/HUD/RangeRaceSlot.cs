/*
 * Shows a race's icon with a range text comparing the number of villagers of that race against a
 * given value. The name overload looks the race up in settings and then follows the same path. The
 * counter is computed once in SetUp and is not refreshed afterwards.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Rendania.Model;

namespace Rendania.View.HUD
{
    public class RangeRaceSlot : GameMB
    {
        [SerializeField] private Image icon;
        [SerializeField] private TMP_Text counter;

        private RaceModel race;
        private int range;

        public void SetUp(string raceName, int range)
        {
            SetUp(MB.Settings.GetRace(raceName), range);
        }

        public void SetUp(RaceModel race, int range)
        {
            this.race = race;
            this.range = range;

            SetUpIcon();
            SetUpCounter();
            SetActive(true);
        }

        private void SetUpIcon()
        {
            icon.sprite = race.icon;
        }

        private void SetUpCounter()
        {
            // The first number is the current villager count for the race, the second the range
            // passed to SetUp.
            counter.text = MB.RichTextService.GetRichRangeText(GameMB.VillagersService.GetRaceAmount(race.Name), range);
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(icon, out icon, "Mask/Icon", 0);
            this.EnsureComponent(counter, out counter, "Counter", 0);
        }
    }
}
