/*
 * Sends order-related analytics events: external orders starting and finishing, which order was
 * picked from the offered options, and how an order ended. Every end result uses the same
 * orders_finished event, differing only in the completed and timed flags. External order events
 * also carry the order's analytics type.
 */
using System.Collections.Generic;
using Rendania.Model.Orders;

namespace Rendania.Services.Analytics {
	public class OrdersAnalytics : InitiableAnalytics {
		public const string OrdersPick = "orders_pick";
		public const string OrdersFinished = "orders_finished";
		public const string OptionPrefix = "option_";
		public const string Order = "order";
		public const string Completed = "completed";
		public const string Timed = "timed";
		public const string Pick = "pick";
		public const string AnalyticsType = "AnalyticsType";

#region External orders

		public const string ExternalOrderStarted = "orders_external_started";
		public const string ExternalOrderCompleted = "orders_external_completed";

		public OrdersAnalytics(IAnalyticsSender sender) : base(sender) { }

		public void SendExternalOrderStarted(OrderState order) {
			Dictionary<string, object> parameters = new() {{Order, order.model}, {AnalyticsType, order.analyticsType}};

			// Unlike the other events here, both external events pass the Order key to a
			// three-argument SendEvent overload along with the parameters.
			SendEvent(ExternalOrderStarted, Order, parameters);
		}

		public void SendExternalOrderCompleted(OrderState order) {
			Dictionary<string, object> parameters = new() {
				{Order, order.model},
				{AnalyticsType, order.analyticsType}
			};

			SendEvent(ExternalOrderCompleted, Order, parameters);
		}

#endregion
		public void SendOrderPick(List<string> options, string pick) {
			Dictionary<string, object> parameters = GetParametersFromOptions(options);

			parameters.Add(Pick, pick);
			SendEvent(OrdersPick, parameters);
		}

		/// <summary>
		/// Always reports completed = false and timed = true, whereas SendOrderNotCompleted takes
		/// the timed flag from its caller.
		/// </summary>
		public void SendOrderFailed(string order) {
			Dictionary<string, object> parameters = new() {
				{Order, order},
				{Completed, false},
				{Timed, true}
			};

			SendEvent(OrdersFinished, parameters);
		}

		public void SendOrderNotCompleted(string order, bool isTimed) {
			Dictionary<string, object> parameters = new() {
				{Order, order},
				{Completed, false},
				{Timed, isTimed}
			};

			SendEvent(OrdersFinished, parameters);
		}

		public void SendOrderCompleted(string order, bool isTimed) {
			Dictionary<string, object> parameters = new() {
				{Order, order},
				{Completed, true},
				{Timed, isTimed}
			};

			SendEvent(OrdersFinished, parameters);
		}

		/// <summary>
		/// Options are numbered from 1 in list order, so ["x", "y"] becomes option_1 and option_2.
		/// The pick key is added afterwards by SendOrderPick.
		/// </summary>
		private Dictionary<string, object> GetParametersFromOptions(List<string> options) {
			var parameters = new Dictionary<string, object>();

			for (int i = 0; i < options.Count; i++) {
				parameters.Add($"{OptionPrefix}{i + 1}", options[i]);
			}

			return parameters;
		}
	}
}
