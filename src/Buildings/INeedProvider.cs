/*
 * Needs are served through the linked building. CanServe and HasRecipeFor take a NeedModel, and
 * Serve also takes the villager. IsRemoved is a reactive flag that subscribers can watch.
 */
using Rendania.Characters.Villagers;
using Rendania.Model;
using UniRx;
using UnityEngine;

namespace Rendania.Buildings
{
	/// <summary>
	/// Объект, который может удовлетворять потребности жителей
	/// </summary>
	public interface INeedProvider
	{
		public Building Building { get; }
		public Vector3 Entrance { get; }
		public bool RequireEntrance { get; }
		public ReactiveProperty<bool> IsRemoved { get; }
		
		public bool CanServe(NeedModel need);
		public bool HasRecipeFor(NeedModel need);
		public void Serve(Villager villager, NeedModel need);
	}
}
