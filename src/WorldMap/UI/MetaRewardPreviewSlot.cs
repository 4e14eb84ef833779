/*
 * Shows one meta reward with its icon, name, description and coloured label, and forwards clicks
 * on the preview button to the reward. SetUp can be called again to rebind the slot to another
 * reward. The click callback is registered once in Start and reads the current model at the time
 * of the click.
 */
using Rendania.Model.Meta;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI
{
	public class MetaRewardPreviewSlot : WorldMB
	{
		[SerializeField]
		private Image icon;
		[SerializeField]
		private Image frame;
		[SerializeField]
		private TMP_Text nameText;
		[SerializeField]
		private TMP_Text descText;
		[SerializeField]
		private TMP_Text label;
		[SerializeField]
		private Button interactButton;
		
		private MetaRewardModel model;


		private void Start()
		{
			interactButton.AddCallback(OnPreviewClicked);
		}

		public void SetUp(MetaRewardModel model)
		{
			this.model = model;
			SetUpIcon();
			SetUpTexts();
			SetUpInteractButton();
			SetActive(true);
		}

		private void SetUpInteractButton()
		{
			// The button is hidden for rewards that cannot be interacted with, so clicks reach
			// only rewards that can.
			interactButton.SetActive(model.CanInteract);
		}

		private void SetUpIcon()
		{
			icon.sprite = model.Icon;
		}

		private void SetUpTexts()
		{
			nameText.SetText(model.DisplayName);
			descText.SetText(model.Description);
			label.SetText(model.label.displayName);
			label.color = model.label.color;
		}

		private void OnPreviewClicked()
		{
			model.Interact();
		}

		private void EditorSetUp()
		{
			this.EnsureComponent(nameText, out nameText, "Name");
			this.EnsureComponent(descText, out descText, "Desc");
			this.EnsureComponent(label, out label, "Label");
			this.EnsureComponent(icon, out icon, "IconParent/Icon");
			this.EnsureComponent(frame, out frame, "IconParent/Frame");
			this.EnsureComponent(interactButton, out interactButton, "PreviewButton");
		}
	} 
}
