/*
 * Places one pooled building graphic on a building and turns its child transform in quarter steps
 * to match the building's rotation and footprint.
 */
using DG.Tweening;
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Controller.Buildings
{
	public class BuildingSizeEffect : GameMB
	{
		[SerializeField] private Transform toRotate;

		public void SetUp(Building building, bool inverse)
		{
			SetUpPosition(building);
			SetUpRotation(GetRotationFor(building, inverse), GetSizeFor(building, inverse));
			SetActive(true);
		}

		private void SetUpPosition(Building building) => transform.localPosition = building.Position;

		public void SetUpRotation(int rotation, Vector2Int size)
		{
			// Each step turns the child -90 degrees about Y and shifts it by the footprint so the
			// turned graphic covers the same cells; for size (2,3), step 1 puts it at (3,0,0) and
			// step 2 at (2,0,3). Values outside 0 to 3 rotate it but keep the previous offset.
			toRotate.localRotation = Quaternion.Euler(new Vector3(0f, rotation * -90));

			if (rotation == 0)
				SetRotatorPosition(new Vector3(0f, 0f, 0f));
			if (rotation == 1)
				SetRotatorPosition(new Vector3(size.y, 0f, 0f));
			if (rotation == 2)
				SetRotatorPosition(new Vector3(size.x, 0f, size.y));
			if (rotation == 3)
				SetRotatorPosition(new Vector3(0f, 0f, size.x));
		}

		private void SetRotatorPosition(Vector3 localPos) => toRotate.localPosition = localPos;

		/// <summary>
		/// An inverted effect uses a prefab made for the rotated size, so it adds one quarter step,
		/// wrapping rotation 3 to 0.
		/// </summary>
		private int GetRotationFor(Building building, bool inverse) => inverse
			? (building.BuildingState.rotation + 1) % 4
			: building.BuildingState.rotation;

		private Vector2Int GetSizeFor(Building building, bool inverse) =>
			inverse ? building.BuildingModel.size.Rotate() : building.BuildingModel.size;

		#region editor

		private void EditorSetUp() => this.EnsureComponent(toRotate, out toRotate, "ToRotate", 0);

		#endregion
	}
}
