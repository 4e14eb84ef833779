/*
 * Shows progress by setting the fill sprite's width to maxWidth times the progress and shifting
 * the sprite so the bar grows from a fixed side.
 */
using UnityEngine;

namespace Rendania.View.Utils
{
	public class SpriteProgressBar : MB
	{
		[Header("Settings")]
		[SerializeField] private float maxWidth = 1.84f;

		[SerializeField] private SpriteRenderer fill;

		//Public API
		public virtual void Set(float progress)
		{
			progress = Mathf.Clamp01(progress);
			fill.size = new(maxWidth * progress, fill.size.y);
			fill.transform.localPosition = new(-GetXPos(progress), fill.transform.localPosition.y, fill.transform.localPosition.z);
		}

		float GetXPos(float progress)
		{
			// Example: with maxWidth 1.84 and progress 0.5, the width is 0.92 and x is -0.46. For
			// a centre-pivot sprite, the left edge stays at -0.92 for any progress.
			return Mathf.Lerp(maxWidth / 2f, 0, progress);
		}

		protected virtual void EditorSetUp()
		{
			EnsureComponent(fill, out fill, "Fill");
		}
	}
}
