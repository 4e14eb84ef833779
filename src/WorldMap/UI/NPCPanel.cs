/*
 * Renders the home NPC's conversation: name and title, typed dialogue text, a pose across all body
 * parts and a sound per line. A dialogue request stores the dialogue and lets the button or the
 * continue input run its transition; a branch request clears it and hands the choices to the
 * branch panel. SetUp fills the name labels, starts the NPC conversation and activates the panel.
 */
using Rendania.Model.Narration;
using Rendania.View;
using Rendania.View.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using Rendania.Narration.UI;

namespace Rendania.WorldMap.UI
{
	public class NPCPanel : WorldMB
	{
		#region UI
        
		[UnityEngine.SerializeField]
		private TMP_Text npcName;

		[UnityEngine.SerializeField]
		private TMP_Text npcLabel;

		[UnityEngine.SerializeField]
		private TextTyper textTyper;

		[UnityEngine.SerializeField]
		private BranchPanel branchPanel;
		
		[UnityEngine.SerializeField]
		private Button button;

		[UnityEngine.SerializeField]
		private GameObject pageMarker;
        
		[UnityEngine.SerializeField]
		private BodyPart[] bodyParts;
        #endregion

		private DialogueModel dialogue;

		public void Start()
		{
			StartButton();
		}

		private void StartButton()
		{
			button.AddCallback(OnButtonClicked);
		}

		public void SetUp()
		{
			SetUpNPC();
			Activate();
		}

		private void SetUpNPC()
		{
			npcName.SetText(GetNPC().displayName);
			npcLabel.SetText(GetNPC().title);
			GetNPC().StartConversation();
		}

		public void OnDialogueRequested(DialogueModel dialogue)
		{
			// Kept so that OnButtonClicked can run this dialogue's transition later.
			this.dialogue = dialogue;
			HideBranch();
			SetUpInteraction(dialogue);
			SetUpPose(dialogue.pose);
			SetUpLabels();
			PlaySound(GetSoundFor(dialogue));
			textTyper.SetRegularText(dialogue.GetText());
		}

		private void SetUpLabels()
		{
			// The Gone pose hides both the name and the title.
			npcName.SetActive(dialogue.pose != PoseType.Gone);
			npcLabel.SetActive(dialogue.pose != PoseType.Gone);
		}

		private void HideBranch()
		{
			branchPanel.Hide();
		}

		private void SetUpInteraction(DialogueModel dialogue)
		{
			// Without a transition the button and page marker are off, so neither clicks nor the
			// continue input can advance.
			pageMarker.SetActive(dialogue.HasTransition);
			button.interactable = dialogue.HasTransition;
		}

		private Rendania.Model.Sound.SoundModel GetSoundFor(DialogueModel dialogue)
		{
			if (dialogue.sound != null)
			{
				return dialogue.sound.GetNext();
			}

			// The dialogue's own sound wins; otherwise the NPC default for the pose is used, and a
			// missing default yields null.
			return GetNPC().GetDefaultSoundFor(dialogue.pose)?.GetNext();
		}

		private void PlaySound(Rendania.Model.Sound.SoundModel sound)
		{
			SoundsManager.PlaySoundEffect(sound);
		}

		private void SetUpPose(PoseType pose)
		{
			foreach (var bodyPart in bodyParts)
			{
				bodyPart.ShowPose(pose);
			}
		}

		public void OnBranchRequested(BranchModel branch)
		{
			// Clearing the dialogue and disabling the button go together, because OnButtonClicked
			// would otherwise call ExecuteTransition on null.
			dialogue = null;
			button.interactable = false;
			pageMarker.SetActive(false);
			branchPanel.SetUp(branch);
		}

		private void OnButtonClicked()
		{
			dialogue.ExecuteTransition();
		}

		private void Update()
		{
			UpdateInput();
		}

		private void UpdateInput()
		{
			if (!button.interactable)
			{
				return;
			}

			if (!InputService.WasTriggered(InputConfig.ContinueTutorial, true))
			{
				return;
			}

			// Invoking onClick runs the same listeners as a real click, so the continue input and
			// the button share one path.
			button.onClick.Invoke();
		}

		private NPCModel GetNPC()
		{
			return NarrationService.GetNPC();
		}

		private void EditorSetUp()
		{
			this.EnsureComponent(ref npcName, "Content/Name");
			this.EnsureComponent(ref npcLabel, "Content/Name/Label");
			this.EnsureComponent(ref textTyper, "Content/Text");
			this.EnsureComponent(ref branchPanel, "Branch");
			this.EnsureComponent(ref button, "Content");
			EnsureComponent(ref pageMarker, "Content/PageMarker");
			this.EnsureArray(ref bodyParts);
		}
	}
}
