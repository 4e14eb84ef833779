/*
 * Broadcasts production events to reactive subscribers. Subscribers get a per-name stream from the
 * On... methods, which create the Subject on first request. GoodProduced and NeedServed push into
 * whichever streams exist for a name and skip names nobody has requested. Building-level events
 * reuse pooled BuildingProductionEvent objects, so a handler must read good and building during
 * the callback rather than keep the instance.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.Model;
using UniRx;

namespace Rendania.Services
{
    public class ProductionService : GameService, IProductionService
    {
        /// <summary>
        /// Streams keyed by good or need name; each emits once per produced good or served need.
        /// </summary>
        private Dictionary<string, Subject<int>> amountCallbacks = new Dictionary<string, Subject<int>>();
        private Dictionary<string, Subject<int>> cyclesCallbacks = new Dictionary<string, Subject<int>>();
        private Dictionary<string, Subject<int>> needsCallbacks = new Dictionary<string, Subject<int>>();

        private Dictionary<string, Subject<BuildingProductionEvent>> buildingsCallbacks =
            new Dictionary<string, Subject<BuildingProductionEvent>>();

        /// <summary>
        /// An event goes back here right after dispatch and is refilled by the next one.
        /// </summary>
        private Queue<BuildingProductionEvent> eventsPool = new Queue<BuildingProductionEvent>();

        public Subject<BuildingProductionEvent> OnAnyProduction { get; } = new Subject<BuildingProductionEvent>();

        protected override IService[] GetDependencies() => new IService[] {Serviceable.StateService};

        /// <summary>
        /// Example: producing a good with amount 3 sends 3 to its amount stream and 1 to its cycles
        /// stream, then sends one building event to its per-good stream and one to OnAnyProduction.
        /// </summary>
        public void GoodProduced(Good good, BuildingModel building)
        {
            DispatchGoodsCallbacks(good);
            DispatchBuildingsCallbacks(good, building);
        }

        private void DispatchGoodsCallbacks(Good good)
        {
            if (amountCallbacks.ContainsKey(good.name))
            {
                amountCallbacks[good.name].OnNext(good.amount);
            }

            if (cyclesCallbacks.ContainsKey(good.name))
            {
                cyclesCallbacks[good.name].OnNext(1);
            }
        }

        private void DispatchBuildingsCallbacks(Good good, BuildingModel building)
        {
            var eventData = GetEvent();
            eventData.good = good;
            eventData.building = building;

            if (buildingsCallbacks.ContainsKey(good.name))
            {
                buildingsCallbacks[good.name].OnNext(eventData);
            }

            OnAnyProduction.OnNext(eventData);
            // Both subjects have already delivered synchronously by this point, so the event can
            // return to the pool.
            DisposeEvent(eventData);
        }

        private BuildingProductionEvent GetEvent() =>
            eventsPool.Count > 0
                ? eventsPool.Dequeue()
                : new BuildingProductionEvent();

        private void DisposeEvent(BuildingProductionEvent data) => eventsPool.Enqueue(data);

        public void NeedServed(string need)
        {
            if (needsCallbacks.ContainsKey(need))
            {
                needsCallbacks[need].OnNext(1);
            }
        }

        /// <summary>
        /// Each good is dispatched on its own, so a list of two goods yields two cycle ticks and
        /// two building events.
        /// </summary>
        public void GoodsProduced(IList<Good> goods, BuildingModel building)
        {
            foreach (var good in goods)
                GoodProduced(good, building);
        }

        /// <summary>
        /// Repeated calls for the same name return the same Subject, so every subscriber shares one
        /// stream.
        /// </summary>
        public IObservable<int> OnGoodProducedAmount(string good)
        {
            if (!amountCallbacks.ContainsKey(good))
            {
                amountCallbacks.Add(good, new Subject<int>());
            }

            return amountCallbacks[good];
        }

        public IObservable<int> OnGoodProducedCycles(string good)
        {
            if (!cyclesCallbacks.ContainsKey(good))
            {
                cyclesCallbacks.Add(good, new Subject<int>());
            }

            return cyclesCallbacks[good];
        }

        public IObservable<BuildingProductionEvent> OnProducedInBuilding(string good)
        {
            if (!buildingsCallbacks.ContainsKey(good))
            {
                buildingsCallbacks.Add(good, new Subject<BuildingProductionEvent>());
            }

            return buildingsCallbacks[good];
        }

        public IObservable<int> OnNeedServed(string need)
        {
            if (!needsCallbacks.ContainsKey(need))
            {
                needsCallbacks.Add(need, new Subject<int>());
            }

            return needsCallbacks[need];
        }
    }

    public class BuildingProductionEvent
    {
        public Good good;
        public BuildingModel building;
    }
}
