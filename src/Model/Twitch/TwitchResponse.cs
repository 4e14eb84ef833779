/*
 * Generic Helix response wrapper: a data list plus the pagination cursor used to fetch the next
 * page.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Rendania.Model.Twitch
{
    public class TwitchResponse<T>
    {
        public List<T> data;
        [JsonProperty("pagination")]
        public TwitchPagination pagination;

        /// <summary>
        /// Indexes without checking, so an empty data list throws.
        /// </summary>
        public T GetFirstData() => data[0];
    }

    public class TwitchPagination
    {
        [JsonProperty("cursor")]
        public string cursor;
    }
}
