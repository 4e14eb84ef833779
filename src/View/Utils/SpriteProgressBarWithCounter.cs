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
		/// Overrides without calling the base, so only the counter is set up here.
		/// </summary>
		protected override void EditorSetUp()
		{
			EnsureComponent(counter, out counter, "Counter");
		}
	}
}
