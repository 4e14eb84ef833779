/*
 * Common contracts and constants shared across the game. These are small capability interfaces,
 * and IMB as a MonoBehaviour-style base that IMapObject extends with grid placement and picking.
 * There are also a cycle-end phase enum and rich-text tag strings in TextTags.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Sirenix.OdinInspector;

namespace Rendania
{
	/// <summary>
	/// Values run from AnimationRequested = 0 to CycleEnded = 6 in declaration order; inserting a
	/// member shifts every later value.
	/// </summary>
	public enum CycleEndPhase
	{
		AnimationRequested,
		AnimationsSequenceStartd,
		MainAnimationStarted,
		MapGenerationRequested,
		MapGenerationStarted,
		MapGenerationEnded,
		CycleEnded
	}

	public interface IBackable
	{
		public void Back();
	}

	public interface IBroadcaster
	{
		public void Focus();
		public void Dismiss();
	}

	public interface IIdentifiable
	{
		public int Id { get; }
	}

	/// <summary>
	/// Locks are keyed by a principal object; SwitchLock passes the wanted locked state as a bool.
	/// </summary>
	public interface ILockable
	{
		public void Lock(object principal);
		public void Release(object principal);
		public void SwitchLock(object principal, bool locked);
		public bool IsLocked();
	}

	/// <summary>
	/// Monobehaviour alternative.
	/// </summary>
	public interface IMB
	{
		public bool ActiveSelf { get; }
		public bool ActiveInHierarchy { get; }
		public bool Destroyed { get; }
		public Vector3 Position { get; }
		public void Destroy();
		public void SetActive(bool active);
	}

	/// <summary>
	/// Adds grid placement to IMB: size, anchor field, rotation, traversal and picking. BlocksField
	/// and TransformField match IMapObjectModel's signatures.
	/// </summary>
	public interface IMapObject : IMB
	{
		public int Rotation { get; }
		public bool IsRotated { get; }
		public bool IsTraversable { get; }
		public bool BlocksSmallObjects { get; }
		public Vector2Int Size { get; }
		public Vector2Int Field { get; }
		public Vector3 Center { get; }

		public void Pick();

		public void Unpick();

		public bool CanBePicked();

		/// <summary>
		/// Takes View.Field, the view-layer field type, not the Model.FieldType terrain enum.
		/// </summary>
		public bool CanBePlacedOn(View.Field field);

		public void Highlight();

		public void UnHighlight();

		/// <summary>
		/// Rotation in degrees / 90
		/// </summary>
		public bool BlocksField(int x, int y, int rotation);

		/// <summary>
		/// Rotation in degrees / 90
		/// </summary>
		public Vector2Int TransformField(int x, int y, int rotation);
	}

	public interface IModel
	{
		bool IsActive { get; }
	}

	public interface IValidable
	{
		List<string> GetProblems();
	}

	/// <summary>
	/// Color tags stay open until EndColor, so a missing EndColor leaves all following text in that
	/// color.
	/// </summary>
	public static class TextTags
	{
		public const string ColorRed = "<color=#ff0000>";
		public const string ColorGreen = "<color=#adff2f>";
		public const string ColorOrange = "<color=#ffa500>";
		public const string ColorLightRed = "<color=#FF2A00>";
		public const string ColorLightGreen = "<color=#52AD11>";
		public const string ColorLightYellow = "<color=#FFAA00>";
		public const string ColorReputationBlue = "<color=#39B1D6>";
		public const string AvailableBlue = "<color=#1EC4EC>";
		public const string AvailableOrange = "<color=#EC931E>";

		public const string EndColor = "</color>";

		public const string ArrowRedLeft = "<sprite name=\"arrow_red_right\">";
		public const string ArrowGreenRight = "<sprite name=\"arrow_green_right\">";
	}
}
