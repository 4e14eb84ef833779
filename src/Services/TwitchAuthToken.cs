/*
 * Holds a token response read from JSON by the mapped keys; expireDate has no JsonProperty name
 * and sits outside those response keys.
 */
using System;
using Newtonsoft.Json;

namespace Rendania.Services
{
	public class TwitchAuthToken
	{
		[JsonProperty("access_token")]
		public string token;
		[JsonProperty("expires_in")]
		public int secondsToExpire;
		[JsonProperty("refresh_token")]
		public string refreshToken;
		[JsonProperty("token_type")]
		public string type;
		[JsonProperty("scope")]
		public string[] scope;

		public DateTime expireDate;
	}
}
