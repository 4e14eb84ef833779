/*
 * Shows one race icon in the daily popup. A null race shows the noneIcon placeholder, and every
 * SetUp also activates the slot.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI
{
    public class DailyPopupRaceSlot : MB
    {
        [SerializeField] private Sprite noneIcon;
        [SerializeField] private Image icon;

        public void SetUp(string race)
        {
            icon.sprite = race == null ? noneIcon : MB.Settings.GetRace(race).icon;
            SetActive(true);
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(icon, out icon);
        }
    }
}
