using Rendania.Model;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Buildings.UI.Altars
{
    /// <summary>
    /// Acts as a toggle tile for one race in the altar panel. SetUp shows the race's icon, its
    /// villager count and a checkmark, then activates the tile. An unrevealed race shows the locked
    /// icon instead, with its counter hidden and its checkmark suppressed even if the service
    /// allows it. Clicking switches the race in AltarService and redraws the checkmark.
    /// </summary>
    public class AltarRaceSlot : GameMB
    {
        [SerializeField] Button button;
        [SerializeField] TMP_Text counter;
        [SerializeField] Image icon;
        [SerializeField] Image checkmark;

        RaceModel model;

        void Start()
        {
            button.AddCallback(OnClick);
        }

        public void SetUp(RaceModel model)
        {
            this.model = model;
            SetUpIcon();
            SetUpCounter();
            SetUpArrow();
            
            SetActive(true);
        }

        void SetUpIcon()
        {
            icon.sprite = IsReavled() ? model.icon : Prefabs.LockedIcon;
        }

        void SetUpCounter()
        {
            // The villager count is read once per SetUp; clicks do not refresh it.
            counter.text = VillagersService
                .GetRaceAmount(model.Name)
                .ToString();
            // The counter's parent is hidden for unrevealed races, so their count is not visible.
            counter.SetParentActive(IsReavled());
        }

        bool IsReavled()
        {
            return RacesService.IsRevealed(model);
        }

        void SetUpArrow()
        {
            // Both conditions are needed, so an allowed but unrevealed race still shows no
            // checkmark.
            checkmark.SetActive(AltarService.IsAllowed(model) && IsReavled());
        }

        void OnClick()
        {
            AltarService.Switch(model);

            SetUpArrow();
        }

        void EditorSetUp()
        {
            this.EnsureComponent(button, out button);
            this.EnsureComponent(counter, out counter, "Counter/Text");
            this.EnsureComponent(icon, out icon, "Icon");
            this.EnsureComponent(checkmark, out checkmark, "Checkmark BG/Checkmark");
        }
    }
}
