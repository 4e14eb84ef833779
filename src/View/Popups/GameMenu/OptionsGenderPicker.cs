/*
 * Shows the hand type picker in options only when a hand type has already been chosen, meaning a
 * value of zero or above. It forces on the highlight whose index equals the stored hand type.
 */
using Rendania.Narration.UI;
using Rendania.View.HUD;
using UnityEngine;

namespace Rendania.View.Popups.GameMenu
{
	public class OptionsGenderPicker : MB
	{
		[SerializeField] GenderPickSlot[] slots;
		[SerializeField] UIHighlight[] highlights;

		public void SetUp()
		{
			SetUpSlots();
			SetUpHighlight();
			SetActive(IsGenderPicked());
		}

		void SetUpSlots()
		{
			foreach (var slot in slots) {
				slot.SetUp(OnSlotClicked);
			}
		}

		void SetUpHighlight()
		{
			for (int i = 0; i < highlights.Length; i++) {
				// A stored value of 1 highlights only index 1; a negative value highlights none.
				highlights[i].SwitchForceHighlight(MetaStateService.Narration.handType == i);
			}
		}

		void OnSlotClicked(int gender)
		{
			MetaStateService.Narration.handType = gender;
			SetUpHighlight();
		}

		bool IsGenderPicked() => MetaStateService.Narration.handType >= 0;

		void EditorSetUp()
		{
			EnsureArray(slots, out slots);
			EnsureArray(highlights, out highlights);
		}
	}
}
