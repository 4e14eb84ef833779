/*
 * Shows the highest seal the player has won: icon, name and a tooltip describing that seal's bonus
 * years per cycle. Each enable re-registers the tooltip callbacks and waits for the map before
 * reading the stored seal name. The seal is held in a field that SetUp fills first, so the icon,
 * name and tooltip all read the same value.
 */
using Rendania.Model;
using Rendania.View.HUD;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI
{
    public class HighestWonSealHUD : WorldMB
    {
        [SerializeField] Image icon;
        [SerializeField] TMP_Text nameText;
        [SerializeField] SimpleTooltipRemoteTrigger trigger;

        WorldSealModel seal;

        void OnEnable()
        {
            StartTrigger();
            CallWhenMapReady(SetUp);
        }

        void StartTrigger()
        {
            trigger.SetUp(GetTooltipHeader, GetTooltipDesc);
        }

        void SetUp()
        {
            // SetUpSeal must run first; the icon and name read the seal it sets.
            SetUpSeal();
            SetUpIcon();
            SetUpName();
        }

        void SetUpIcon()
        {
            if (seal == null)
            {
                icon.SetActive(false);
                return;
            }

            icon.sprite = seal.icon;
            icon.SetActive(true);
        }

        void SetUpName()
        {
            nameText.text = seal == null ? GetText(Texts.None) : seal.displayName.Text;
        }

        void SetUpSeal()
        {
            // An empty stored value maps to null, which every display method treats as "no seal
            // won yet".
            seal = MetaStateService.Stats.highestWonSeal.IsNone() ? null : Settings.GetWorldSeal(MetaStateService.Stats.highestWonSeal);
        }

        string GetTooltipHeader()
        {
            // With no seal won, the header is null and only the description text is supplied.
            return seal == null ? null : seal.displayName.Text;
        }

        string GetTooltipDesc()
        {
            return seal == null
                ? GetText("WorldUI_CapitalPanel_SealPanel_Tooltip_None")
                : GetText("WorldUI_CapitalPanel_SealPanel_Tooltip", seal.bonusYearsPerCycle);
        }

        void EditorSetUp()
        {
            this.EnsureComponent(trigger, out trigger);
            this.EnsureComponent(nameText, out nameText, "Name");
            this.EnsureComponent(icon, out icon, "Icon");
        }
    }
}
