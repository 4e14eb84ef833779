/*
 * Represents one map cell as a map object. SetUp places the cell at its world position and marks
 * None or Water cells as not traversable in MapService. A highlight sprite shows the cell in one
 * of three marked modes, and a private status lets repeated calls that would change nothing return
 * early. Hovering a Grass cell shows a field tooltip, but only when GladesService does not report
 * the position as a glade. The cell cannot be picked, has size one by one and is never rotated.
 */
using Rendania.MapObjects.Tooltips;
using Rendania.Model;
using Rendania.Services;
using System;
using TMPro;
using UnityEngine;

namespace Rendania.View {
	public class Field : GameMB, IMapObject, IMB {

		[SerializeField] SpriteRenderer highlight = default;
		[SerializeField] FieldState state = default;

		/// <summary>
		/// Captured in SetUp from the highlight's prefab colour and restored by Mark and UnMark.
		/// </summary>
		Color initialColor;

		FieldStatus status = FieldStatus.None;

		public int Rotation => 0;
		public int X => state.position.x;
		public int Y => state.position.y;
		public FieldType Type => state.type;
		public bool IsRotated => false;
		public bool BlocksSmallObjects => false;
		public bool IsTraversable => state.type is not FieldType.Water;
		public Vector2Int Size => Vector2Int.one;
		public Vector2Int Pos => state.position;
		public Vector3 Center => Position + new Vector3(Size.x / 2f, 0f, Size.y / 2f);
		Vector2Int IMapObject.Field => Pos;

		public void SetUp(FieldState state) {
			this.state = state;
			// Must run before any Mark call, or initialColor stays the default transparent black.
			initialColor = highlight.color;

			transform.localPosition = state.position.ToWorld();

			// Only blocking calls are made here; other cell types leave MapService's value
			// unchanged.
			if (Type is FieldType.None or FieldType.Water) {
				MapService.SetTraversable(X, Y, false);
			}
		}


		public void Pick() { }
		public void Unpick() { }
		public bool CanBePicked() => false;
		public bool CanBePlacedOn(Field field) => true;


		public void Mark() {
			if (status == FieldStatus.Marked) {
				return;
			}
			status = FieldStatus.Marked;
			highlight.color = initialColor;
			highlight.SetActive(true);
			
		}

		/// <summary>
		/// Resetting the default material here means a later parameterless Mark, which leaves the
		/// material alone, does not keep the overlay material.
		/// </summary>
		public void UnMark() {
			if (status == FieldStatus.None) {
				return;
			}
			status = FieldStatus.None;
			highlight.SetActive(false);

			highlight.color = initialColor;
			highlight.sharedMaterial = Prefabs.SpriteDefaultMaterial;
		}

		public void Mark(bool overlay = false) => Mark(initialColor, overlay);

		public void Mark(Color color, bool overlay = false) {
			// A repeat call with the same mode and colour returns early, while any change of
			// colour or mode reapplies. For example, Mark(red) followed by Mark(red, true)
			// switches to the overlay material.
			if (status == FieldStatus.Colored && !overlay && highlight.color == color) {
				return;
			}
			if (status == FieldStatus.Overlaid && overlay && highlight.color == color) {
				return;
			}

			status = overlay ? FieldStatus.Overlaid : FieldStatus.Colored;
			
			highlight.color = color;
			highlight.sharedMaterial = overlay ? Prefabs.SpriteOverlayMaterial : Prefabs.SpriteDefaultMaterial;
			highlight.SetActive(true);
		}



		void IMapObject.Highlight() {
			if (IsUnderFog()) {
				return;
			}

			if (Type is FieldType.Grass) {
				TooltipsService.Get<FieldTooltip>()?.Show(this, Settings.tooltipsConfig.grassConfig);
				return;
			}

		}

		void IMapObject.UnHighlight() {
			

			if (Type is FieldType.Grass) {
				TooltipsService.Get<FieldTooltip>()?.Hide(this);
				return;
			}
		}

		bool IsUnderFog() => GladesService.IsGlade(Pos);


		/// <summary>
		/// Changes only the stored type. MapService traversability is not updated here.
		/// </summary>
		public void AddGrass() {
			state.type = FieldType.Grass;
		}

		bool IMapObject.BlocksField(int x, int y, int rotation) => true;
		Vector2Int IMapObject.TransformField(int x, int y, int rotation) => new(x, y);



		/// <summary>
		/// Tracks which highlight mode is active so the Mark variants can skip updates that change
		/// nothing.
		/// </summary>
		enum FieldStatus {
			None,
			Marked,
			Colored,
			Overlaid,
		}

		
	}
}
