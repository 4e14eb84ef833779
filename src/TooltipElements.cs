/*
 * Shows or hides parts of a tooltip prefab by child path according to the element flags. When the
 * label appears or disappears, the description sizer's padding grows or shrinks by the label
 * background's height.
 */
using System;
using Rendania.View;
using UnityEngine;

namespace Rendania
{
	public class TooltipElements : MB
	{
		[Flags]
		public enum TooltipElement
		{
			None = 0,
			Icon = 1,
			IconColorFrame = 2,
			IconNeutralFrame = 4,
			IconGlow = 8,
			Stacks = 16,
			Label = 32
		}

		public TooltipElement element;

		private void RebuildElements()
		{
			FindChild("BG/IconParent").SetActive(HasFlag(TooltipElement.Icon));
			FindChild("BG/IconParent/Glow").SetActive(HasFlag(TooltipElement.IconGlow));
			FindChild("BG/IconParent/BG").SetActive(HasFlag(TooltipElement.IconColorFrame));
			FindChild("BG/IconParent/Frame").SetActive(HasFlag(TooltipElement.IconNeutralFrame));
			RebuildLabel();
		}

		private void RebuildLabel()
		{
			TextSizer descSizer = this.GetComponentInChild<TextSizer>("Desc");
			float labelHeightDiff = this.GetComponentInChild<RectTransform>("BG/Label/LabelBG").rect.height;

			// The label's previous state is read before toggling, so padding changes only on a
			// real transition: with a 24-high background, adding the label adds 24 once, and
			// repeated rebuilds add nothing.
			bool hasLabel = FindChild("BG/Label").activeSelf;
			FindChild("BG/Label").SetActive(HasFlag(TooltipElement.Label));
			FindChild("BG/Label/LabelBG").SetActive(HasFlag(TooltipElement.Label));

			if (!hasLabel && HasFlag(TooltipElement.Label))
			{
				descSizer.padding += new Vector2(0f, labelHeightDiff);
				descSizer.Refresh();
			}
			
			if (hasLabel && !HasFlag(TooltipElement.Label))
			{
				descSizer.padding -= new Vector2(0f, labelHeightDiff);
				descSizer.Refresh();
			}
		}

		private bool HasFlag(TooltipElement flag)
		{
			return (element & flag) != 0;
		}
	}
}
