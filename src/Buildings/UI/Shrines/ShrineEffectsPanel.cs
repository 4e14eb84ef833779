/*
 * Shows one shrine effects group: a header with the group label and charges left, one slot per
 * effect, and an overlay once charges run out. A slot click calls Shrine.UseEffect with that
 * slot's index. The panel then redraws the header and overlay, because using an effect can change
 * chargesLeft.
 */
using System.Collections.Generic;
using Rendania.Model;
using Rendania.View;
using TMPro;
using UnityEngine;

namespace Rendania.Buildings.UI.Shrines
{
	public class ShrineEffectsPanel : GameMB, ISlot, IMB
	{
		[SerializeField]
		private TMP_Text header;

		[SerializeField]
		private GameObject usedContent;

		[SerializeField]
		private HorizontalLayout layout;

		[SerializeField]
		private List<ShrineEffectSlot> slots;

		private Shrine shrine;

		private ShrineEffectsState state;

		private ShrineEffectsModel model;

		public void SetUp(Shrine shrine, ShrineEffectsState state, ShrineEffectsModel model)
		{
			this.shrine = shrine;
			this.state = state;
			this.model = model;
			SetUpSlots();
			SetUpHeader();
			SetUpInputBlocker();
			Activate();
		}

		private void SetUpHeader()
		{
			header.text = $"{model.label} {GetText("GameUI_ShrinePanel_ChargesLeft", state.chargesLeft)}";
		}

		private void SetUpInputBlocker()
		{
			// The overlay shows at zero or fewer charges. Moving it to the last sibling makes
			// Unity UI draw it above the effect slots.
			usedContent.SetActive(state.chargesLeft <= 0);
			usedContent.transform.SetAsLastSibling();
		}

		private void SetUpSlots()
		{
			int slotIndex = 0;
			foreach (EffectModel effect in model.effects)
			{
				// slotIndex is read for the slot then incremented, so each slot gets its own zero-based
				// index.
				GetOrCreate(slots, slotIndex).SetUp(effect, slotIndex++, OnEffectClicked);
			}
			HideRest(slots, slotIndex);
			// Rebuilds the layout after slots are reused or hidden so the visible ones are laid
			// out.
			layout.Rebuild(slots);
		}

		private void OnEffectClicked(int index)
		{
			// Only the header and overlay are refreshed; the effect slots keep their contents.
			shrine.UseEffect(state, model, index);
			SetUpHeader();
			SetUpInputBlocker();
		}

		private void EditorSetUp()
		{
			EnsureComponent(header, out header, "Header");
			EnsureComponent(usedContent, out usedContent, "Blend");
			EnsureArray(slots, out slots);
		}
	}
}
