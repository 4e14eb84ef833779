/*
 * Scales a particle transform inversely to the size of its UI parent, so particles keep the same
 * size relative to parents of different sizes. EditorSetUp finds both references and applies the
 * scale. ResetSettings takes the current scale and parent size as the new reference pair.
 */
using Rendania.Model.Configs;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD.Result
{
	public class UIParticleScaler : MB
	{


		[Header("Settings")]
		[SerializeField] Vector2 initialScale = new Vector2(0.009f, 0.009f);
		[SerializeField] Vector2 referenceParentSize = new Vector2(100, 100);

		[SerializeField] Transform toResize;
		[SerializeField] RectTransform mainParent;

		void AdjustSize()
		{
			// For example, an initial scale of 0.009 with a 100-wide reference and a 200-wide
			// parent gives 0.0045 on x.
			var scaleX = initialScale.x * (referenceParentSize.x / mainParent.sizeDelta.x);
			var scaleY = initialScale.y * (referenceParentSize.y / mainParent.sizeDelta.y);

			// The z axis reuses the x scale, so depth follows width.
			toResize.localScale = new Vector3(scaleX, scaleY, scaleX);
			SetAsDirty();
		}

		#region Editor

		void EditorSetUp()
		{
			this.EnsureComponent(toResize, out toResize);
			this.EnsureComponent(mainParent, out mainParent, parentsUp: 1);

			AdjustSize();
		}

		void ResetSettings()
		{
			// Capturing the current scale and parent size makes AdjustSize a no-op until the
			// parent's size changes.
			initialScale = new Vector2(toResize.localScale.x, toResize.localScale.y);
			referenceParentSize = new Vector2(mainParent.sizeDelta.x, mainParent.sizeDelta.y);
			SetAsDirty();
		}

		#endregion

	}
}
