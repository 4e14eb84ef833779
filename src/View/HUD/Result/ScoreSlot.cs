/*
 * Displays one score entry's label and points. A tooltip trigger wired at Start asks for the
 * tooltip text when it is needed, so it always reads whichever entry the slot currently holds.
 */
using Rendania.Buildings;
using Rendania.Model.Configs;
using Rendania.Services;
using Rendania.Tooltips;
using TMPro;
using UnityEngine;

namespace Rendania.View.HUD.Result
{
	public class ScoreSlot : GameMB
	{
		[SerializeField] TMP_Text label;
		[SerializeField] TMP_Text score;
		[SerializeField] SimpleTooltipRemoteTrigger tooltipTrigger;
		ScoreData data;

		void Start()
		{
			// The trigger gets a callback rather than a string, so a later SetUp changes the
			// tooltip text without re-registering.
			tooltipTrigger.SetUp(GetTooltipDesc);
		}

		public void SetUp(ScoreData data)
		{
			this.data = data;
			label.text = data.label;
			score.text = data.points.ToString();
		}


		private string GetTooltipDesc()
		{
			// Reads data at hover time; before the first SetUp, data is still null.
			return data.tooltip;
		}

		#region Editor

		void EditorSetUp()
		{
			this.EnsureComponent(label, out label, path: "Label");
			this.EnsureComponent(score, out score, path: "Score");
			// The tooltip trigger lives on the Label object, so hovering the label shows the
			// tooltip.
			this.EnsureComponent(tooltipTrigger, out tooltipTrigger, path: "Label");
		}

		#endregion

	}


}
