/*
 * Result-screen slot for a meta reward, working like the goal slot. Show stores the reward and
 * passes its icon and display name to the base slot, and pointer enter and exit drive the shared
 * model tooltip. Because GetSound isn't overridden, the base meta-reward unlock sound plays.
 */
using Rendania.Buildings;
using Rendania.Controller;
using Rendania.Model.Meta;
using Rendania.Services;
using Rendania.Tooltips;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rendania.View.HUD.Result
{
	public class MetaRewardProgressionSlot : ProgressionSlot, IPointerEnterHandler, IPointerExitHandler
	{
		private MetaRewardModel model;
		private bool showingTooltip;

		public void Show(MetaRewardModel model)
		{
			this.model = model;
			Show(model.Icon, model.DisplayName);
		}

		void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
		{
			ShowTooltip();
		}

		void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
		{
			HideTooltip();
		}

		private void ShowTooltip()
		{
			showingTooltip = true;
			// The label is converted to a string through interpolation before being passed as the
			// tooltip's second line.
			GetTooltip()?.Show(RectTransform, model.DisplayName, $"{model.label}", model.Description, model.Icon);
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
			if (showingTooltip) HideTooltip();
		}

		private void OnDisable()
		{
			// Hides the tooltip only if this slot opened it, so disabling the slot doesn't close a
			// tooltip owned by another slot.
			TryHidingTooltip();
		}

	}
}
