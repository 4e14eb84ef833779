/*
 * Generator-side socket: a grid field that callers may reassign and a read-only label.
 */
using UnityEngine;
using Sirenix.OdinInspector;

using UniRx;

using Rendania.Controller;
using Rendania.Model.Generator;
using Rendania.Model;
using Rendania.MapObjects;

namespace Rendania.Controller.Generator
{
	public interface IObjectSocket
	{
		public Vector2Int Field { get; set; }
		public string Label { get; }
	}
}
