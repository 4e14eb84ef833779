/*
 * Client credential record whose fields map to the JSON keys ID, Secret and Name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Rendania.Model.Twitch
{
    public class LocalClientData
    {
        [JsonProperty("ID")]
        public string id;
        [JsonProperty("Secret")]
        public string secret;
        [JsonProperty("Name")]
        public string name;
    }
}
