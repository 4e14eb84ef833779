using UnityEngine;

namespace Rendania
{
	/// <summary>
	/// A UI element that the layouts place by its rect and skip while inactive.
	/// </summary>
	public interface ISlot
	{
		RectTransform RectTransform { get; }
		bool ActiveSelf { get; }
		Vector2 GetRectSize();
	}
}
