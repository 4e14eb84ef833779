/*
 * Acts as a toggle tile for one meta currency in the altar panel. SetUp shows the currency's icon
 * and the amount owned, shows the checkmark when AltarService allows that currency, and activates
 * the tile. Clicking flips the currency's allowance in AltarService and redraws only the
 * checkmark.
 */
using Rendania.Model;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Buildings.UI.Altars
{
    public class AltarMetaCurrencySlot : GameMB
    {
        [SerializeField] Button button;
        [SerializeField] TMP_Text counter;
        [SerializeField] Image icon;
        [SerializeField] Image checkmark;

        MetaCurrencyModel model;

        void Start()
        {
            button.AddCallback(OnClick);
        }

        public void SetUp(MetaCurrencyModel model)
        {
            this.model = model;
            SetUpIcon();
            SetUpCounter();
            SetUpArrow();
            
            SetActive(true);
        }

        void SetUpIcon()
        {
            icon.sprite = model.Icon;
        }

        void SetUpCounter()
        {
            // The owned amount is read once per SetUp; clicks do not refresh it.
            counter.text = MetaEconomyService
                .GetAmount(model.Name)
                .ToString();
        }

        void SetUpArrow()
        {
            checkmark.SetActive(AltarService.IsAllowed(model));
        }

        void OnClick()
        {
            // Only the checkmark is redrawn afterwards; the panel totals update through its
            // OnAllowedResourcesChanged subscription.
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
