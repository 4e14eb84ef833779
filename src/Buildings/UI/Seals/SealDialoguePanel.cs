/*
 * Shows the seal's dialogue for its first uncompleted kit, or the seal's final dialogue once every
 * kit is done. Only the first showing of a kit's dialogue is typed out; lastSeen remembers that
 * kit so later SetUp calls set the text at once.
 */
using Cysharp.Threading.Tasks;
using Rendania.View;
using UnityEngine;

namespace Rendania.Buildings.UI.Seals
{
	public class SealDialoguePanel : GameMB
	{
		[SerializeField]
		private TextTyper typer;

		private SealKitModel lastSeen;

		public void SetUp(Seal seal)
		{
			SealKitModel sealKitModel = seal.GetModelFor(seal.GetFirstUncompletedKit());
			// A null kit model means no uncompleted kit remains.
			if (sealKitModel == null)
			{
				typer.SetRegularText(seal.model.finalDialogue.Text);
			}
			else if (sealKitModel == lastSeen)
			{
				typer.SetRegularText(sealKitModel.dialogue.Text);
			}
			else
			{
				typer.TypeText(sealKitModel.dialogue.Text, 0.5f, GetDestroyToken()).Forget();
				lastSeen = sealKitModel;
			}
		}

		private void EditorSetUp()
		{
			EnsureComponent(typer, out typer, "Label");
		}
	}
}
