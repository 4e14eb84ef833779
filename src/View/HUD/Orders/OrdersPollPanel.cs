/*
 * Feeds the Twitch poll for the order being picked: it supplies its state, the poll mode from
 * preferences, and the model of each pick that hasn't failed as an option.
 */
using System.Linq;
using Rendania.Model;
using Rendania.Services.Twitch;

namespace Rendania.View.HUD.Orders {
public class OrdersPollPanel : BasePollPanel {
	protected override IPickState State => OrdersService.GetCurrentlyPickedOrder();

	protected override TwitchPollMode GetPollMode() => TwitchPrefsService.OrdersPollMode.Value;

	protected override string[] GetOptions() =>
		OrdersService.GetCurrentlyPickedOrder().picks.Where(o => !o.failed).Select(o => o.model).ToArray();
}
}
