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
}
