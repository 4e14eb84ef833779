using UnityEngine;
using TMPro;

namespace Rendania.View.Utils
{
	public class SpriteProgressBarWithCounter : SpriteProgressBar
	{
		[SerializeField] private TMP_Text counter;

		/// <summary>
		/// time is formatted as minutes and seconds next to the bar.
		/// </summary>
		public void Set(float progress, float time)
		{
			Set(progress);
			counter.text = RichTextService.GetMinSecTimer(time);
		}

		/// <summary>
		/// Runs the base setup, then sets up the counter.
		/// </summary>
		protected override void EditorSetUp()
		{
			base.EditorSetUp();
			EnsureComponent(counter, out counter, "Counter");
		}
	}
}
