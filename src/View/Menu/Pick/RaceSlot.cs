/*
 * Shows one race as a round icon with a villager count and a tooltip, or an unknown icon with no
 * count or tooltip. The tooltip trigger pulls its header and description through callbacks that
 * read race at hover time, so race must be set while the trigger is on.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Rendania.Model;
using Rendania.Model.State;
using Rendania.View.HUD;

namespace Rendania.View.Menu.Pick
{
    public class RaceSlot : WorldMB
    {
        [SerializeField] Image icon;
        [SerializeField] TMP_Text counter;
        [SerializeField] SimpleTooltipRemoteTrigger trigger;

        /// <summary>
        /// May be left unassigned, in which case the Highlight property returns null.
        /// </summary>
        [Header("Optional")]
        [SerializeField] UIHighlight highlight;
        
        RaceModel race;
        
        public UIHighlight Highlight => highlight;

        
        void Start()
        {
            StartTrigger();
        }

        void StartTrigger()
        {
            trigger.SetUp(GetTooltipHeader, GetTooltipDesc);
        }


        public void SetUp(RaceModel race, int amount)
        {
            this.race = race;
            SetUpIcon();
            SetUpCounter(amount);
            SwitchTrigger(true);
            SetActive(true);
        }
        
        void SetUpIcon()
        {
            icon.sprite = race.roundIcon;
        }

        void SetUpCounter(int amount)
        {
            counter.text = amount.ToString();
            // Toggles the counter's parent, so its background appears and hides together with the
            // number.
            counter.SetParentActive(true);
        }


        public void SetUpUnknown()
        {
            // race is cleared and the trigger disabled together, since both tooltip callbacks
            // dereference race. Unlike SetUp, this does not call SetActive(true).
            race = null;
            icon.sprite = Prefabs.raceUnknownRoundIcon;
            counter.SetParentActive(false);
            SwitchTrigger(false);
        }

        void SwitchTrigger(bool isOn)
        {
            trigger.enabled = isOn;
        }

        string GetTooltipHeader()
        {
            return $"{race.displayName.Text}";
        }

        string GetTooltipDesc()
        {
            return $"{race.GetFullDescription(true, true)}";
        }


        void EditorSetUp()
        {
            this.EnsureComponent(ref icon);
            this.EnsureComponent(ref trigger);
            this.EnsureComponent(ref counter, "CounterBG/Counter");
        }
    }
}
