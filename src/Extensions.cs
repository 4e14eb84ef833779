using System;
using TMPro;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;
using UniTask = Cysharp.Threading.Tasks.UniTask;

namespace Rendania
{
	/// <summary>
	/// Flags combine. For example, LessThen | Equals = 3 means less than or equal.
	/// </summary>
	[Flags]
	public enum AmountOperator
	{
		None = 0,
		LessThen = 1 << 0,
		Equals = 1 << 1,
		MoreThen = 1 << 2
	}

	public static class CommonProblems
	{
		public const string MissingPrefab = "Missing Prefab";
		/// <summary>
		/// Use with string.Format. {0} takes the place where the prefab is missing.
		/// </summary>
		public const string MissingPrefabIn = MissingPrefab + " in {0}";
	}

	/// <summary>
	/// Helpers on engine components, particles and reactive streams.
	/// </summary>
	public static class Extensions
	{
		/// <summary>
		/// Switches the component's whole game object, as BaseMB.SetActive does for its own.
		/// </summary>
		public static void SetActive(this Component component, bool active)
		{
			if (component.gameObject.activeSelf != active)
				component.gameObject.SetActive(active);
		}

		/// <summary>
		/// Switches the object that holds the component, e.g. a counter's background.
		/// </summary>
		public static void SetParentActive(this Component component, bool active) =>
			component.transform.parent.gameObject.SetActive(active);

		/// <summary>
		/// Null when the component does not sit on a UI object.
		/// </summary>
		public static RectTransform GetRectTransform(this Component component) => component.transform as RectTransform;
		public static RectTransform GetRectTransform(this GameObject go) => go.transform as RectTransform;

		public static bool IsActiveInHierarchy(this Component component) => component.gameObject.activeInHierarchy;

		/// <summary>
		/// Lets values through only while the object is active in the hierarchy, so hidden views
		/// skip them.
		/// </summary>
		public static IObservable<T> WhenActive<T>(this IObservable<T> source, GameObject go) =>
			source.Where(_ => go.activeInHierarchy);

		public static IObservable<T> WhenActive<T>(this IObservable<T> source, Component component) =>
			source.Where(_ => component.gameObject.activeInHierarchy);

		/// <summary>
		/// Subscribes a callback that does not need the value.
		/// </summary>
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action onNext) =>
			source.Subscribe(_ => onNext());

		/// <summary>
		/// Signals a stream whose values carry nothing.
		/// </summary>
		public static void OnNext(this IObserver<Unit> observer) => observer.OnNext(Unit.Default);

		/// <summary>
		/// Filters with a check that does not need the value.
		/// </summary>
		public static IObservable<T> Where<T>(this IObservable<T> source, Func<bool> predicate) =>
			source.Where(_ => predicate());

		public static IObservable<T> WhereNot<T>(this IObservable<T> source, Func<T, bool> predicate) =>
			source.Where(value => !predicate(value));

		/// <summary>
		/// Plays the system again from its start, clearing the particles already shown.
		/// </summary>
		public static void Restart(this ParticleSystem particle, bool withChildren)
		{
			particle.Stop(withChildren);
			particle.Clear(withChildren);
			particle.Play(withChildren);
		}

		/// <summary>
		/// Stops or resumes new particles; the ones already emitted live on.
		/// </summary>
		public static void SetEmissionEnabled(this ParticleSystem particle, bool enabled)
		{
			var emission = particle.emission;
			emission.enabled = enabled;
		}
	}
}
