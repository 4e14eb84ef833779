/*
 * Shows a NeedModel's icon and, while hovered, a model tooltip with its name, category,
 * description and icon. A click requests the recipes popup for the need's reference good through
 * the blackboard. The footnote comes from an optional DynamicText. showingTooltip lets OnDisable
 * close only a tooltip this slot opened.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Rendania.Model;
using Rendania.View.Popups.Recipes;

namespace Rendania.View.HUD
{
    public class NeedSlot : GameMB, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private Image icon;
        [SerializeField] private Button button;
        [Header("Optional")]
        [SerializeField] private DynamicText tooltipFootnoteSource;

        private NeedModel need;
        private bool showingTooltip;

        private void Start()
        {
            button.AddCallback(OnClick);
        }

        public void SetUp(NeedModel need)
        {
            this.need = need;
            SetUpIcon();
            SetActive(true);
        }

        private void SetUpIcon()
        {
            icon.sprite = need.presentation.GetIcon();
        }

        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            // ShowTooltip uses the tooltip without a null check, so a ModelTooltip must be
            // available from the service on hover.
            ShowTooltip(GetTooltip());
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            HideTooltip();
        }

        private void ShowTooltip(ModelTooltip toltip)
        {
            showingTooltip = true;
            toltip.Show(RectTransform, need.DisplayName, need.category.displayName.Text, need.Description, need.presentation.GetIcon());
            // With no footnote source set, null is passed to ShowFootnote.
            toltip.ShowFootnote(tooltipFootnoteSource?.GetDynamicText());
        }

        private void HideTooltip()
        {
            GetTooltip()?.Hide(RectTransform);
            showingTooltip = false;
        }

        private ModelTooltip GetTooltip()
        {
            return MB.TooltipsService.Get<ModelTooltip>();
        }

        private void TryHidingTooltip()
        {
            if (showingTooltip)
                HideTooltip();
        }

        private void OnDisable()
        {
            TryHidingTooltip();
        }

        private void OnClick()
        {
            GameMB.GameBlackboardService.RecipesPopupRequested.OnNext(new RecipesPopupRequest(need.referenceGood, true));
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(button, out button, null, 0);
            this.EnsureComponent(icon, out icon, "Icon", 0);
        }
    }
}
