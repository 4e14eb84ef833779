/*
 * Lines up the active elements along local X, each iconSize plus padding apart, as a row centred
 * on the origin, while keeping each element's y and z. Each element's enable and disable events
 * call Recalculate, so the row re-centres whenever one appears or disappears. AddTo ends these
 * subscriptions along with this component. Inactive elements keep their old positions and take no
 * slot in the row.
 */
using System;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace Rendania.View.Utils
{
	/// <summary>
	/// Basically a horizontal layout group for game objects containing UI
	/// </summary>
	public class SpritesLayout : MonoBehaviour
	{
		/// <summary>
		/// For SpriteRenderer
		/// </summary>
		[SerializeField] private float padding;

		/// <summary>
		/// For SpriteRenderer
		/// </summary>
		[SerializeField] private float iconSize;
		[SerializeField] private GameObject[] elements;

		void Start()
		{
			SetUpElements();
			Recalculate();
		}

		void SetUpElements()
		{
			foreach (var obj in elements)
			{
				// Subscriptions are made once in Start, so elements added to the array later are
				// not watched.
				obj.OnEnableAsObservable().Subscribe(_ => Recalculate()).AddTo(this);
				obj.OnDisableAsObservable().Subscribe(_ => Recalculate()).AddTo(this);
			}
		}

		public void Recalculate()
		{
			var maxPosition = MaxPosition(elements.Count(a => a.activeInHierarchy));

			int index = 0;
			foreach (var element in elements)
			{
				if (element.activeInHierarchy)
					element.transform.localPosition = GetElementPosition(maxPosition, index++, element.transform.localPosition);
			}
		}

		Vector3 GetElementPosition(float maxPositionX, int index, Vector3 localPos)
		{
			// The value from GetYPosition is used as the x coordinate.
			return new Vector3(GetYPosition(index, maxPositionX), localPos.y, localPos.z);
		}

		float GetYPosition(int index, float maxPositionX)
		{
			return -maxPositionX + GetYPositionForIndex(index);
		}

		float GetYPositionForIndex(int index)
		{
			return index * (padding + iconSize);
		}

		float MaxPosition(int visibleAmount)
		{
			// Example: with 3 visible elements, iconSize 1 and padding 0.5, the result is 1.5,
			// giving x positions of -1.5, 0 and 1.5. With no visible elements the result is
			// negative, but no element is placed.
			return ((iconSize * (visibleAmount - 1)) + (padding * (visibleAmount - 1))) / 2f;
		}
	}
}
