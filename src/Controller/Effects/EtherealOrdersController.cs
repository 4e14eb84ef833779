/*
 * Locks time while an order pick has an unfailed option whose order can be failed, and restores
 * that lock on setup for the order currently being picked. A requested order-pick popup triggers
 * the check. Picking an order releases the lock without unpausing. Player input during the lock
 * either points at the orders button while a poll runs for the current order, or offers to drop
 * those options and release with unpause.
 */
using Cysharp.Threading.Tasks;
using Rendania.Model.Orders;
using Rendania.Services;
using UniRx;

namespace Rendania.Controller.Effects {
	public class EtherealOrdersController : GameMB {

		private void Start()
		{
			CallWhenGameReady(SetUp);
		}

		private void SetUp()
		{
			RestoreLock();
			PrepareForEvents();
		}

		private void PrepareForEvents()
		{
			GameBlackboardService.OrderPickPopupRequested
								 .Subscribe(CheckForLock)
								 .AddTo(this);
			
			OrdersService.OnOrderPicked
						 .Subscribe(Release)
						 .AddTo(this);
		}

		private void RestoreLock()
		{
			// Each order is compared against the currently picked one, so only that order can lock
			// here.
			foreach (var order in OrdersService.Orders) {
				if (OrdersService.GetCurrentlyPickedOrder() == order && AnyTimedOption(order))
					Lock();
			}
		}

		private void CheckForLock(OrderState order)
		{
			if (AnyTimedOption(order))
				Lock();
		}

		private bool AnyTimedOption(OrderState order)
		{
			foreach (var option in order.picks) {
				// Picks of [failed, unfailed but cannot be failed] give false; a single unfailed
				// pick that can be failed gives true.
				if (option.failed == false && Settings.GetOrder(option.model).canBeFailed)
					return true;
			}
			
			return false;
		}

		private void Release()
		{
			TimeScaleService.Release(this, autoUnpause: false);
		}

		private void ReleaseAndUnpase()
		{
			TimeScaleService.Release(this, autoUnpause: true);
		}
		
		private void Lock()
		{
			TimeScaleService.Lock(this, OnPlayerInput);
		}
		
		private void OnPlayerInput()
		{
			// While a poll for the current order is running, the popup is withheld and the lock
			// stays.
			if (IsOngoingPoll()) {
				HighlightOrders();
				PlayFailedClickSound();
				return;
			}
			
			ShowDecisionPopup().Forget();
		}

		private void HighlightOrders()
		{
			GameBlackboardService.OnMonitorIndicatorRequested.OnNext(MonitorIndicatorLocation.OrdersButton);
		}

		private bool IsOngoingPoll()
		{
			return TwitchPollService.IsPollSystemActive() && TwitchPollService.HavePollFor(OrdersService.GetCurrentlyPickedOrder());
		}

		private async UniTaskVoid ShowDecisionPopup()
		{
			var show = await GetDecisionPopup().Show(GetText("GameUI_EtherealDecisionPopup_Header"), GetText("GameUI_EtherealDecisionPopup_Order_Desc"));
			if (!show)
				return;
			
			OrdersService.RemoveEtherealOptions();
			ReleaseAndUnpase();
		}
	}
}
