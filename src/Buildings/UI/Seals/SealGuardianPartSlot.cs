/*
 * Shows one seal kit as an icon with a tooltip. A completed kit shows the completed part's icon,
 * name and description. Any other kit shows the kit model's icon and description with no header.
 * The seal's first uncompleted kit is force-highlighted. Tooltip text is computed when the tooltip
 * asks for it, so it reflects completion at that moment.
 */
using Rendania.Model;
using Rendania.View;
using Rendania.View.HUD;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Buildings.UI.Seals
{
	public class SealGuardianPartSlot : GameMB
	{
		[SerializeField]
		private Image icon;

		[SerializeField]
		private UIHighlight highlight;

		[SerializeField]
		private SimpleTooltipRemoteTrigger trigger;

		private Seal seal;

		private SealKitState state;

		private SealKitModel model;

		private void Start()
		{
			// Registers the getters rather than fixed strings, so a later SetUp changes what the
			// tooltip shows.
			trigger.SetUp(GetTooltipHeader, GetTooltipDesc);
		}

		public void SetUp(Seal seal, SealKitState state, SealKitModel model)
		{
			this.seal = seal;
			this.state = state;
			this.model = model;
			SetUpIcon();
			SetUpHiglight();
			Activate();
		}

		private void SetUpIcon()
		{
			icon.sprite = (IsCompleted() ? seal.GetCompletedPartFor(state).icon : model.icon);
		}

		private void SetUpHiglight()
		{
			highlight.SwitchForceHighlight(IsCurrent());
		}

		private bool IsCompleted()
		{
			return seal.IsKitCompleted(state);
		}

		private bool IsCurrent()
		{
			// Compares the kit state by identity with the seal's first uncompleted kit.
			return seal.GetFirstUncompletedKit() == state;
		}

		private string GetTooltipHeader()
		{
			if (IsCompleted())
			{
				return seal.GetCompletedPartFor(state).displayName.Text;
			}
			// Uncompleted kits give a null header; only their description is provided.
			return null;
		}

		private string GetTooltipDesc()
		{
			if (IsCompleted())
			{
				return seal.GetCompletedPartFor(state).description.Text;
			}
			return model.description.Text;
		}

		private void EditorSetUp()
		{
			EnsureComponent(icon, out icon);
			EnsureComponent(highlight, out highlight);
			EnsureComponent(trigger, out trigger);
		}
	}
}
