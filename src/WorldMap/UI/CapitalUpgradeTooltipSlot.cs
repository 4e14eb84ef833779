/*
 * Displays one reward of a capital upgrade inside its tooltip by setting the icon and the name
 * from the reward model. SetUp also activates the slot, which matters because the tooltip hides
 * the slots it does not use.
 */
using Rendania.Model.Meta;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI
{
    public class CapitalUpgradeTooltipSlot : WorldMB
    {
        [SerializeField] Image icon;
        [SerializeField] Image frame;
        [SerializeField] TMP_Text nameText;

        public void SetUp(MetaRewardModel model)
        {
            icon.sprite = model.Icon;
            nameText.text = model.DisplayName;
            SetActive(true);
        }

        void EditorSetUp()
        {
            EnsureComponent(icon, out icon, "Icon");
            EnsureComponent(frame, out frame, "Frame");
            EnsureComponent(nameText, out nameText, "Name");
        }
    }
}
