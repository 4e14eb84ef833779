/*
 * Shows a building tag's icon, with a tooltip that reads the tag's tooltip text through a delegate
 * each time it opens, so it follows whatever model SetUp last set.
 */
using Rendania.Model;
using Rendania.View;
using Rendania.View.HUD;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Buildings.UI
{
    public class SpecializationIcon: GameMB, ISlot
    {
        [SerializeField] Image icon;
        [SerializeField] SimpleTooltipRemoteTrigger trigger;

        BuildingTagModel model;


        void Start()
        {
            trigger.SetUp(GetTooltipDesc);
        }


        public void SetUp(BuildingTagModel model)
        {
            this.model = model;

            SetUpIcon();

            SetActive(true);
        }


        void SetUpIcon()
        {
            icon.sprite = model.icon;
        }


        string GetTooltipDesc()
        {
            return model.tooltip.Text;
        }


        void EditorSetUp()
        {
            this.EnsureComponent(icon, out icon);
            this.EnsureComponent(trigger, out trigger);
        }
    }
}
