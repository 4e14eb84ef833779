/*
 * Declares production reporting: callers report goods produced in a building and needs served, and
 * observables looked up by a good or need name expose amounts, cycles, building events and served
 * counts.
 */
using System;
using System.Collections.Generic;
using Rendania.Buildings;
using Rendania.Model;
using UniRx;

namespace Rendania.Services {
	public interface IProductionService : IGameService {
		/// <summary>
		/// A Subject, so holders can both subscribe and push events with OnNext.
		/// </summary>
		Subject<BuildingProductionEvent> OnAnyProduction { get; }

		void GoodProduced( Good good,                 BuildingModel building );
		void GoodsProduced( IList<Good> good,         BuildingModel building );
		void NeedServed( string          need );

		IObservable<int>                    OnGoodProducedAmount( string good );
		IObservable<int>                    OnGoodProducedCycles( string good );
		IObservable<BuildingProductionEvent> OnProducedInBuilding( string good );
		IObservable<int>                    OnNeedServed( string       need );
	}
}
