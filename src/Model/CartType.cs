/*
 * Cart kinds with explicit values, Storage = 0 and Hauler = 1.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using Rendania.Controller;
using Rendania.Model;
using Rendania.Services;
using Rendania.Sound;
using Rendania.Model.Sound;

using static Rendania.Model.Good;


namespace Rendania.Model
{
	public enum CartType
	{
		Storage = 0,
		Hauler = 1
	}
}
