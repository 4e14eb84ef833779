/*
 * Priority control for one deposit. It gives the base panel the deposit's priority, and on a
 * change it sets that deposit alone, or goes through the global change when the "more" input
 * modifier is held.
 */
using Rendania.Buildings.UI;
using Rendania.MapObjects;
using Rendania.Services;

namespace Rendania.MapObjects.UI
{
    public class DepositPriorityPanel : BasePriorityPanel
    {
        ResourceDeposit deposit;

        protected override int Prio => deposit.State.prio;

        public void SetUp(ResourceDeposit deposit)
        {
            this.deposit = deposit;
            SetUp();
        }

        protected override void ChangePriority(int newValue)
        {
            if (MB.InputService.IsTriggering(MB.InputConfig.InputModifierMore))
            {
                GameMB.DepositsService.ChangeGlobalPriorityTo(deposit, newValue);
                return;
            }
            GameMB.DepositsService.ChangePriorityTo(deposit, newValue);
        }
    }
}
