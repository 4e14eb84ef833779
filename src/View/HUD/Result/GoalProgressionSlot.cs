/*
 * Result-screen slot for a goal. Show stores the goal and passes its icon and name to the base
 * slot, which plays the goal unlock sound. Pointer enter and exit show or hide the shared model
 * tooltip with the goal's name, label, description and icon. A flag records whether this slot
 * opened the tooltip, so disabling the slot closes it only in that case.
 */
using Rendania.Controller;
using Rendania.Model.Goals;
using Rendania.Model.Sound;
using Rendania.Services;
using Rendania.Tooltips;
using UnityEngine.EventSystems;

namespace Rendania.View.HUD.Result
{
	public class GoalProgressionSlot : ProgressionSlot, IPointerEnterHandler, IPointerExitHandler
	{
		private GoalModel model;
		private bool showingTooltip;

		public void Show(GoalModel model)
		{
			this.model = model;
			Show(model.icon, model.displayName.Text);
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
			// The null-conditional skips the call when the tooltip service returns no
			// ModelTooltip; the flag is still set.
			GetTooltip()?.Show(RectTransform, model.displayName.Text, $"{model.label}", model.Description, model.icon);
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

		/// <summary>
		/// Closing on disable covers a slot that is hidden while the pointer is still over it,
		/// since no exit event would arrive.
		/// </summary>
		private void OnDisable()
		{
			TryHidingTooltip();
		}

		protected override SoundModel GetSound()
		{
			return MB.Sounds.GoalUnlock;
		}

	}
}
