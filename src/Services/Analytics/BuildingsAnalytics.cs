/*
 * Reports reputation reward choices to analytics. Both events carry the offered buildings under
 * numbered option keys. A pick event adds the chosen value and a reroll event adds the price paid,
 * and each is then passed to the inherited SendEvent under its own event name.
 */
using System.Collections.Generic;
using Rendania.Model.State;

namespace Rendania.Services.Analytics {
	public class BuildingsAnalytics : InitiableAnalytics {
		public const string ReputationPick = "reputation_rewards_pick";
		public const string OptionPrefix = "option_";
		public const string Pick = "pick";
		public const string Reroll = "reputation_rewards_reroll";
		public const string Price = "price";

		public BuildingsAnalytics(IAnalyticsSender sender) : base(sender) { }

		public void SendReputationRewardPick(List<ReputationReward> options, string pick) {
			Dictionary<string, object> parameters = GetParametersFromOptions(options);
			parameters.Add(Pick, pick);

			SendEvent(ReputationPick, parameters);
		}

		public void SendReputationRewardReroll(List<ReputationReward> options, int price) {
			Dictionary<string, object> parameters = GetParametersFromOptions(options);
			parameters.Add(Price, price);

			SendEvent(Reroll, parameters);
		}

		/// <summary>
		/// Numbering starts at 1, so three offered rewards give option_1, option_2 and option_3. An
		/// empty list yields an empty dictionary, to which the caller still adds its pick or price
		/// key.
		/// </summary>
		private Dictionary<string, object> GetParametersFromOptions(List<ReputationReward> options) {
			var parameters = new Dictionary<string, object>();

			for (int i = 0; i < options.Count; i++) {
				parameters.Add($"{OptionPrefix}{i + 1}", options[i].building);
			}

			return parameters;
		}
	}
}
