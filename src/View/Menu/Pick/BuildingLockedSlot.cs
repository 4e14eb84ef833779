/*
 * Shows a locked building's icon in a pick list, with a model tooltip on hover. SetUp stores the
 * model, sets the icon and activates the slot. The pointer handlers read that model, so SetUp must
 * run before any hover.
 */
using Rendania.Buildings;
using Rendania.View.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rendania.View.Menu.Pick
{
    public class BuildingLockedSlot : MB, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField]
        private Image icon;

        private BuildingModel model;

        public void SetUp(BuildingModel model)
        {
            this.model = model;
            SetUpIcon();
            SetActive(true);
        }

        private void SetUpIcon()
        {
            icon.sprite = model.icon;
        }

        #region Callbacks

        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            // The tooltip lookup can return null, in which case hovering does nothing. The tooltip
            // is anchored to this slot's RectTransform, which is also what Hide passes.
            GetTooltip()?.Show(
                RectTransform, model.displayName.Text, model.Description, model.category.displayName.Text, model.icon
            );
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            GetTooltip()?.Hide(RectTransform);
        }

        private ModelTooltip GetTooltip()
        {
            return TooltipsService.Get<ModelTooltip>();
        }

        #endregion

        private void EditorSetUp()
        {
            this.EnsureComponent(icon, out icon, "Icon");
        }
    }
}
