using Rendania.Buildings;
using Rendania.Model;
using Rendania.Model.Orders;
using Rendania.Model.State;
using Rendania.Services;
using UnityEngine;
using Xunit;

namespace Rendania.Tests
{
    /// <summary>How order objectives count the game's events toward their targets.</summary>
    public class OrderLogicTests
    {
        static GoodRef Ref(string name, int amount)
        {
            var model = ScriptableObject.CreateInstance<GoodModel>();
            model.name = name;
            return new GoodRef { good = model, amount = amount };
        }

        [Fact]
        public void GoodObjectivesCountOnlyTheirOwnGood()
        {
            var deliver = new GoodLogic { goodRef = Ref("Planks", 10) };
            var state = new ObjectiveState();
            deliver.GoodAdded(state, new Good("Planks", 8));
            deliver.GoodAdded(state, new Good("Bricks", 5));
            deliver.GoodRemoved(state, new Good("Bricks", 5));
            Assert.False(deliver.IsCompleted(state));
            deliver.GoodAdded(state, new Good("Planks", 4));
            Assert.True(deliver.IsCompleted(state));
            deliver.GoodRemoved(state, new Good("Planks", 3));
            Assert.False(deliver.IsCompleted(state));

            var produced = new GoodProducedLogic { good = Ref("Bread", 5) };
            var sold = new GoodSoldLogic { good = Ref("Bread", 5) };
            var producedState = new ObjectiveState();
            var soldState = new ObjectiveState();
            foreach (var good in new[] { new Good("Bread", 3), new Good("Wood", 9), new Good("Bread", 2) })
            {
                produced.OnAnyProduction(producedState, new BuildingProductionEvent { good = good });
                sold.TradeRouteFinished(soldState, new RouteState { good = good });
            }
            Assert.Equal(5, producedState.amount);
            Assert.Equal(5, soldState.amount);
            Assert.True(produced.IsCompleted(producedState) && sold.IsCompleted(soldState));
        }

        [Fact]
        public void BuildingOwnedCountsTheBuildingAndItsSubstitutes()
        {
            var altar = ScriptableObject.CreateInstance<AltarModel>();
            var shrine = ScriptableObject.CreateInstance<AltarModel>();
            var other = ScriptableObject.CreateInstance<HydrantModel>();
            var logic = new BuildingOwningLogic { building = altar, substitutes = new BuildingModel[] { shrine }, amount = 2 };
            var state = new ObjectiveState();
            logic.BuildingFinished(state, altar);
            logic.BuildingFinished(state, other);
            Assert.False(logic.IsCompleted(state));
            logic.BuildingFinished(state, shrine);
            Assert.True(logic.IsCompleted(state));
            logic.BuildingRemoved(state, other);
            logic.BuildingRemoved(state, altar);
            Assert.Equal(1, state.amount);

            logic.substitutes = null;
            logic.BuildingFinished(state, shrine);
            logic.BuildingFinished(state, altar);
            Assert.Equal(2, state.amount);
        }

        [Fact]
        public void ValueThresholdsAreInclusive()
        {
            var routes = new TradeRouteWithMinValueFinishedLogic { minAmber = 10, amount = 2 };
            var routesState = new ObjectiveState();
            foreach (var price in new[] { 9, 10, 12 })
                routes.TradeRouteFinished(routesState, new RouteState { price = new Good("Amber", price) });
            Assert.Equal(2, routesState.amount);

            var sales = new TraderTransactionValueLogic { valueInAmbers = 5, amount = 2 };
            var salesState = new ObjectiveState();
            foreach (var value in new[] { 4.9f, 5f, 30f })
                sales.OnMerchandiseSold(salesState, value);
            Assert.Equal(2, salesState.amount);

            var total = new TraderValueSoldLogic { valueInAmbers = 10 };
            var totalState = new ObjectiveState();
            total.OnMerchandiseSold(totalState, 4.5f);
            Assert.False(total.IsCompleted(totalState));
            total.OnMerchandiseSold(totalState, 5.5f);
            Assert.True(total.IsCompleted(totalState));
        }

        [Fact]
        public void TimedObjectiveCountsTimeOnlyWhileItMayAndFreezesOnceDone()
        {
            var logic = new HostilityBelowForTimeLogic { maxLevel = 3, time = 10f };
            var state = new ObjectiveState { canCount = true };
            logic.HostilityChanged(state, 3);
            logic.Update(state, 6f);
            Assert.True(state.complying);
            Assert.False(logic.IsCompleted(state));
            state.canCount = false;
            logic.HostilityChanged(state, 4);
            logic.Update(state, 1f);
            Assert.False(state.complying);
            Assert.Equal(0f, state.complyTime);
            state.canCount = true;
            logic.HostilityChanged(state, 1);
            logic.Update(state, 6f);
            logic.Update(state, 4f);
            Assert.True(logic.IsCompleted(state));
            state.completed = true;
            state.canCount = false;
            logic.Update(state, 1f);
            Assert.Equal(10f, state.complyTime);
            Assert.True(logic.IsCompleted(state));
        }
    }
}
