/*
 * Json.NET data classes for Twitch Helix API responses about polls, poll choices, chatters and
 * users. Each field is bound to its snake_case JSON key through JsonProperty.
 */
using System;
using Rendania.Model.State;
using Newtonsoft.Json;
using UnityEngine;

namespace Rendania.Model.Twitch
{
    public class TwitchPollData
    {
        [JsonProperty("id")]
        public string id;
        [JsonProperty("title")]
        public string title;
        [JsonProperty("status")]
        public string status;
        /// <summary>
        /// Poll length in seconds, as the field name states.
        /// </summary>
        [JsonProperty("duration")]
        public int secondsDuration;
        /// <summary>
        /// Json.NET converts the started_at timestamp string into a DateTime.
        /// </summary>
        [JsonProperty("started_at")]
        public DateTime startDate;
        [JsonProperty("choices")]
        public TwitchPollChoiceData[] choices;

        /// <summary>
        /// An exact, case-sensitive match, so any other status value counts as inactive.
        /// </summary>
        public bool IsActive() => status == "ACTIVE";
    }
    
    public class TwitchPollChoiceData
    {
        [JsonProperty("id")]
        public string id;
        [JsonProperty("title")]
        public string title;
        [JsonProperty("votes")]
        public int votes;
        /// <summary>
        /// Votes paid with channel points and with bits are kept apart from the plain votes count.
        /// </summary>
        [JsonProperty("channel_points_votes")]
        public int channelPointsVotes;
        [JsonProperty("bits_votes")]
        public int bitsVotes;
    }
    
    public class TwitchChatter
    {
        [JsonProperty("user_id")]
        public string id;
        [JsonProperty("user_login")]
        public string login;
        [JsonProperty("user_name")]
        public string displayName;
    }

    public class TwitchUser
    {
        [JsonProperty("id")]
        public string id;
        [JsonProperty("login")]
        public string login;
        [JsonProperty("display_name")]
        public string displayName;
        [JsonProperty("broadcaster_type")]
        public string broadcasterType;

        /// <summary>
        /// Any other broadcaster_type value, including an empty one, counts as neither affiliate
        /// nor partner.
        /// </summary>
        public bool IsAffiliate() => broadcasterType == "affiliate";
        public bool IsPartner() => broadcasterType == "partner";
        public bool IsAffiliateOrPartner() => IsAffiliate() || IsPartner();
    }
}
