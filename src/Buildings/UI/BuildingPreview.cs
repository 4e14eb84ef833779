/*
 * Fills a building's preview card from a BuildingModel. It shows the icon and name, and a
 * description built from the model text plus a movability line and a size line. It also shows a
 * workplace counter, icons for the visible tags and a construction preview. Subclasses store their
 * own model and then call ShowPreview, which stores the building, runs each setup step and finally
 * forces the layout groups to rebuild. CountWorkplaces is the one hook every subclass must supply,
 * and EditorSetUp binds the serialized references by child path.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Buildings.UI
{
	public abstract class BuildingPreview : MB
	{
		[SerializeField] private TMP_Text nameText;
		[SerializeField] private TMP_Text descText;
		[SerializeField] private TMP_Text specializationText;
		[SerializeField] private TMP_Text workplacesCounter;
		[SerializeField] private Image icon;
		[SerializeField] private BuildingConstructionPreview constructionPreview;
		[SerializeField] private LayoutGroup[] layoutGroups;
		[SerializeField] private List<SpecializationIcon> specializationIcons;

		/// <summary>
		/// Assigned by ShowPreview before any setup step runs; the private setup steps all read it,
		/// so none of them can run before ShowPreview.
		/// </summary>
		protected BuildingModel building;


		protected abstract int CountWorkplaces();


		protected void ShowPreview(BuildingModel building)
		{
			this.building = building;

			SetUpIcon();
			SetUpTexts();
			SetUpWorkplaces();
			SetUpSpecializations();
			SetUpConstruction();
			// Runs last so the layout groups resize to the texts, icons and rows that the steps
			// above just changed.
			UpdateLayouts();
		}


		private void SetUpIcon()
		{
			icon.sprite = building.icon;
		}


		private void SetUpConstruction()
		{
			constructionPreview.SetUp(building);
		}


		private void SetUpWorkplaces()
		{
			if (workplacesCounter == null)
			{
				return;
			}

			// CountWorkplaces is called twice. With 0 workplaces the text still reads "x0", but
			// its parent is hidden.
			workplacesCounter.text = $"x{CountWorkplaces()}";
			workplacesCounter.SetParentActive(CountWorkplaces() > 0);
		}


		private void SetUpTexts()
		{
			nameText.text = building.displayName.Text;
			descText.text = building.Description + " " + GetMoveDesc() + " " + GetSizeDesc();
		}


		public void UpdateLayouts()
		{
			// Walks layoutGroups from last to first, so the order of the serialized array decides
			// which group rebuilds first.
			for (int i = layoutGroups.Length - 1; i >= 0; i--)
			{
				LayoutRebuilder.ForceRebuildLayoutImmediate(layoutGroups[i].transform as RectTransform);
			}
		}


		private void SetUpSpecializations()
		{
			int index = 0;
			// Only visible tags take a slot, so index counts the icons actually shown. Slots past
			// it are hidden, and the parent of specializationText is hidden when no tag is shown.
			foreach (var specialization in building.tags)
			{
				if (!specialization.visible)
				{
					continue;
				}

				GetOrCreate(specializationIcons, index++)
					.SetUp(specialization);
			}

			HideRest(specializationIcons, index);
			SetUpSpecializationsTextSize();
			specializationText.SetParentActive(index > 0);
		}


		private void SetUpSpecializationsTextSize()
		{
			specializationText.rectTransform.sizeDelta = specializationText.GetPreferredValues();
		}


		private string GetMoveDesc()
		{
			// Three cases: not movable, movable with no moving cost, or movable with the cost
			// shown as an icon string.
			return !building.movable
				? GetText("GameUI_BuildingPreview_UnmovableDesc")
				: !building.HasMovingCost()
					? GetText("GameUI_BuildingPreview_FreeToMoveDesc")
					: GetText("GameUI_BuildingPreview_MovableCostDesc", building.movingCost.ToIconString());
		}


		private string GetSizeDesc()
		{
			return GetText("GameUI_BuildingPreview_Size", building.size.x, building.size.y);
		}


		protected virtual void EditorSetUp()
		{
			EnsureComponent(workplacesCounter, out workplacesCounter, "MainPanel/Workers/Text");
			EnsureComponent(nameText, out nameText, "MainPanel/Name");
			EnsureComponent(icon, out icon, "MainPanel/IconParent/Icon");
			EnsureComponent(descText, out descText, "MainPanel/DescContainer/Desc");
			EnsureComponent(specializationText, out specializationText, "MainPanel/SpecText/Text");
			EnsureComponent(constructionPreview, out constructionPreview, "Construction");
			EnsureArray(specializationIcons, out specializationIcons);

			EnsureArray(layoutGroups, out layoutGroups);
		}
	}
}
