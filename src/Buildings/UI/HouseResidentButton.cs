/*
 * Button for one housing place that shows the resident's name, a race icon or a lock, and a
 * shortcut to the resident's workplace. Start wires the buttons and tooltip triggers once. SetUp
 * stores the villager, the lock state and the callback and redraws the button. Clicking the main
 * button asks the owner, through the callback, to flip the lock. Clicking the workplace button
 * focuses the resident's workplace. Tooltip texts are built on demand from the current state.
 */
using System;
using Rendania.Characters.Villagers;
using Rendania.View;
using Rendania.View.HUD;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Buildings.UI
{
    public class HouseResidentButton : GameMB
    {
        [SerializeField] TMP_Text nameText;
        [SerializeField] Image raceIcon;
        [SerializeField] Image lockIcon;
        [SerializeField] Button mainButton;
        [SerializeField] Button workplaceButton;
        [SerializeField] Image workplaceIcon;
        [SerializeField] SimpleTooltipRemoteTrigger mainButtonTrigger;
        [SerializeField] SimpleTooltipRemoteTrigger workplaceTrigger;

        bool isLocked;
        Villager villager;
        Action<bool> lockCallback;

        void Start()
        {
            StartButtons();
            StartTriggers();
        }

        void StartButtons()
        {
            mainButton.AddCallback(MainButtonClicked);
            workplaceButton.AddCallback(WorkplaceClicked);
        }

        void StartTriggers()
        {
            workplaceTrigger.SetUp(GetWorkplaceTooltipDesc);
            mainButtonTrigger.SetUp(GetMainButtonTooltipDesc);
        }

        public void SetUp(Villager villager, bool isLocked, Action<bool> lockCallback)
        {
            this.villager = villager;
            this.isLocked = isLocked;
            this.lockCallback = lockCallback;

            SetUpWorkplace();
            SetUpIcon();
            SetUpName();
            SetActive(true);
        }

        void SetUpWorkplace()
        {
            // Empty places and residents without a workplace hide the icon's parent object rather
            // than just the icon.
            if (villager == null || !villager.HasWorkplace())
            {
                workplaceIcon.SetParentActive(false);
                return;
            }

            workplaceIcon.sprite = villager.GetWorkplace().BuildingModel.icon;
            workplaceIcon.SetParentActive(true);
        }

        void SetUpName()
        {
            if (villager == null)
            {
                nameText.SetActive(false);
                return;
            }

            nameText.text = villager.state.name;
            nameText.SetActive(true);
        }

        void SetUpIcon()
        {
            // The lock display takes precedence over the resident, so a locked place shows only
            // the lock icon.
            if (isLocked)
            {
                SwitchIcons(true);
                return;
            }

            // An unlocked empty place shows the default workplace icon in place of a race icon.
            raceIcon.sprite = villager != null
                ? villager.raceModel.roundIcon
                : MB.Prefabs.defaultWorkplaceIcon;
            SwitchIcons(false);
        }

        void SwitchIcons(bool isLocked)
        {
            raceIcon.SetActive(!isLocked);
            lockIcon.SetActive(isLocked);
        }

        void MainButtonClicked()
        {
            // Passes the opposite of the current lock. HousePanel then runs SetUp again, which
            // updates isLocked before the tooltip is refreshed.
            lockCallback(!isLocked);
            mainButtonTrigger.RefreshTexts();
        }

        void WorkplaceClicked()
        {
            GameMB.GameInputService.Focus(villager.GetWorkplace(), pick: true);
        }

        string GetMainButtonTooltipDesc()
        {
            return GetText(
                isLocked
                ? "GameUI_HousePanel_ResidentTooltip_Locked"
                : "GameUI_HousePanel_ResidentTooltip_Default"
            );
        }

        string GetWorkplaceTooltipDesc()
        {
            return villager.GetWorkplace().BuildingModel.displayName.Text;
        }

        void EditorSetUp()
        {
            EnsureComponent(nameText, out nameText, "NameText");
            EnsureComponent(raceIcon, out raceIcon, "RaceIcon");
            EnsureComponent(mainButtonTrigger, out mainButtonTrigger, "IconParent");
            EnsureComponent(raceIcon, out raceIcon, "IconParent/Race");
            EnsureComponent(lockIcon, out lockIcon, "IconParent/Lock");
            EnsureComponent(workplaceButton, out workplaceButton, "Workplace");
            EnsureComponent(workplaceTrigger, out workplaceTrigger, "Workplace");
            EnsureComponent(workplaceIcon, out workplaceIcon, "Workplace/Icon");
        }
    }
}
