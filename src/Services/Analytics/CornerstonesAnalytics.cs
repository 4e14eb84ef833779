/*
 * Reports which cornerstones were offered and which one was picked, or that the offer was
 * rerolled. The offered names become numbered option keys. A pick adds the chosen name, while a
 * reroll sends the options alone.
 */
using System.Collections.Generic;

namespace Rendania.Services.Analytics {
	public class CornerstonesAnalytics : InitiableAnalytics {
		public const string ReputationPick = "cornerstone_pick";
		public const string OptionPrefix = "option_";
		public const string Pick = "pick";
		public const string Reroll = "cornerstone_reroll";

		public CornerstonesAnalytics(IAnalyticsSender sender) : base(sender) {
		}

		public void SendCornerstonePick(List<string> options, string pick) {
			Dictionary<string, object> parameters = GetParametersFromOptions(options);
			parameters.Add(Pick, pick);

			SendEvent(ReputationPick, parameters);
		}

		public void SendCornerstoneReroll(List<string> options) {
			Dictionary<string, object> parameters = GetParametersFromOptions(options);

			SendEvent(Reroll, parameters);
		}

		/// <summary>
		/// Keys count from 1 in list order, e.g. ["a", "b"] gives option_1 = "a" and option_2 =
		/// "b".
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
