/*
 * Building panel for a shrine, reachable through the static Instance that each panel sets in
 * Awake. Show binds the shrine, fills the base building view, and builds one effects group per
 * ShrineEffectsModel, paired by index with shrine.state.effects. The OnUpdate override shows the
 * effects area only when the shrine's state is finished.
 */
using System.Collections.Generic;
using Rendania.Model;
using Rendania.View;
using UnityEngine;

namespace Rendania.Buildings.UI.Shrines
{
	public class ShrinePanel : BuildingPanel
	{
		/// <summary>
		/// Holds whichever panel ran Awake last.
		/// </summary>
		public static ShrinePanel Instance;

		[Header("Shrine")]
		[SerializeField]
		private GameObject effectsParent;

		[SerializeField]
		private VerticalLayout layout;

		[SerializeField]
		private List<ShrineEffectsPanel> slots;

		private Shrine shrine;

		private void Awake()
		{
			Instance = this;
		}

		public void Show(Shrine shrine)
		{
			this.shrine = shrine;
			SetUpBuilding(shrine);
			SetUpSlots();
			// Called directly so the effects area matches the shrine's finished state as soon as
			// it is shown.
			OnUpdate();
		}

		private void SetUpPanel()
		{
			effectsParent.SetActive(shrine.state.finished);
		}

		private void SetUpSlots()
		{
			int slotIndex = 0;
			foreach (ShrineEffectsModel effect in shrine.model.effects)
			{
				// shrine.state.effects needs an entry for every model in shrine.model.effects, at
				// the same position.
				GetOrCreate(slots, slotIndex).SetUp(shrine, shrine.state.effects[slotIndex++], effect);
			}
			HideRest(slots, slotIndex);
			layout.Rebuild(slots);
		}

		protected override void OnUpdate()
		{
			SetUpPanel();
		}

		protected override void EditorSetUp()
		{
			base.EditorSetUp();
			EnsureComponent(effectsParent, out effectsParent, "Content/AbilitiesPanel");
			EnsureComponent(layout, out layout, "Content/AbilitiesPanel/Levels");
			EnsureArray(slots, out slots);
		}
	}
}
