/*
 * Generic drop: a value paired with a float chance.
 */
using Rendania.Controller;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Model
{
	public interface IDrop<T>
	{
		public float Chance { get; }
		public T Value { get; }
	}
}
