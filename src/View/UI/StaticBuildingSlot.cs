/*
 * Shows a building model's icon and, while the pointer is over the slot, a model tooltip with its
 * name, category, description and icon. SetUp must be called with a model before the pointer
 * reaches the slot, because the tooltip reads the stored model directly.
 */
using Rendania.Buildings;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.UI
{
    public class StaticBuildingSlot : MB
    {
        [SerializeField] private Image icon;
        [SerializeField] private TooltipTrigger trigger;

        private BuildingModel model;

        private void Start()
        {
            StartTriggers();
        }

        private void StartTriggers()
        {
            // Subscriptions are tied to this component, so they end when it is destroyed.
            trigger.OnPointerEnter.Subscribe(_ => ShowTooltip()).AddTo(this);
            trigger.OnPointerExit.Subscribe(_ => HideTooltip()).AddTo(this);
        }

        public void SetUp(BuildingModel model)
        {
            this.model = model;

            SetUpIcon();

            Activate();
        }

        private void SetUpIcon()
        {
            icon.sprite = model.icon;
        }

        private void ShowTooltip()
        {
            // The same RectTransform is passed to Show and Hide, so the tooltip is matched to this
            // slot.
            TooltipsService.Get<ModelTooltip>().Show(RectTransform, model.displayName.Text, model.category.displayName.Text, model.Description, model.icon);
        }

        private void HideTooltip()
        {
            TooltipsService.Get<ModelTooltip>().Hide(RectTransform);
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(trigger, out trigger);
            this.EnsureComponent(icon, out icon);
        }
    }
}
