/*
 * Request body for creating a Twitch poll, serialized with the snake_case keys Helix expects.
 */
using Newtonsoft.Json;

namespace Rendania.Model.Twitch
{
    public class TwitchPollConfig
    {
        [JsonProperty("broadcaster_id")]
        public string broadcasterId;
        [JsonProperty("title")]
        public string title;
        [JsonProperty("duration")]
        public int durationSec;
        [JsonProperty("channel_points_voting_enabled")]
        public bool channelPointsVotingEnabled;
        /// <summary>
        /// The per-vote cost only matters when channel points voting is enabled.
        /// </summary>
        [JsonProperty("channel_points_per_vote")]
        public int channelPointsPerVote;
        [JsonProperty("choices")]
        public TwitchPollOption[] choices;
    }
    
    public class TwitchPollOption
    {
        [JsonProperty("title")]
        public string title;
    }
}
