/*
 * Shows one engine level's perk as an icon in a slot. Hovering through the tooltip trigger opens
 * the shared model tooltip with the perk's name, description, icon and footnote, anchored to this
 * slot's RectTransform. SetUp must have stored a level and building before hover, since the
 * tooltip reads both.
 */
namespace Rendania.Buildings.UI
{
    using Rendania.View.UI;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;
    using Rendania.View;

    public class RainpunkPerkSlot : GameMB
    {
        [SerializeField] private Image icon;
        [SerializeField] private Transform toRotate;
        [SerializeField] private TooltipTrigger trigger;


        RainpunkEngineLevel level;
        Building building;


        void Start()
        {
            StartTrigger();
        }

        #region Trigger & Tooltip
        void StartTrigger()
        {
            // Callbacks are added once at Start; SetUp can then be called again to rebind the slot
            // without re-adding them.
            trigger.AddCallbacks(ShowTooltip, HideTooltip);
        }

        public void SetUp(RainpunkEngineLevel level, Building building)
        {
            this.level = level;
            this.building = building;

            SetUpIcon();
        }

        private void SetUpIcon()
        {
            icon.sprite = level.perk.GetIcon();
        }

        void ShowTooltip()
        {
            ModelTooltip tooltip = TooltipsService.Get<ModelTooltip>();
            // The description takes the building, so the same perk can read differently per
            // building.
            tooltip.Show(RectTransform, level.perk.DisplayName, level.perk.GetDescription(building),
                level.perk.GetIcon());
            tooltip.ShowFootnote(level.perk.GetTooltipFootnote());
        }

        void HideTooltip()
        {
            // The null-conditional lets hiding run even when no model tooltip is available.
            TooltipsService.Get<ModelTooltip>()?.Hide(RectTransform);
        }
        #endregion

        #region Editor
        protected virtual void EditorSetUp()
        {
            this.EnsureComponent(trigger, out trigger);
            this.EnsureComponent(icon, out icon, "Mask/Icon");
            this.EnsureComponent(toRotate, out toRotate, "ArrowRotator");
        }
        #endregion
    }
}
