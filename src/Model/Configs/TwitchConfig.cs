/*
 * Asset with Twitch integration settings: chat connection, cooldown ranges, localized chat and
 * poll texts, factions and OAuth endpoints. UseLocalServer is true only when debug mode is on and
 * useLocalServer is ticked. It switches the auth URL, the API base URL and the scopes together,
 * between the Twitch values and the local mock values. The logging checks compare logLevel against
 * the order of RendaniaLogLevel.
 */
using UnityEngine;

namespace Rendania.Model.Configs
{
    [CreateAssetMenu(menuName = "Rendania/Configs/Twitch")]
    public class TwitchConfig : SO
    {
        public bool isActive = true;
        public bool blockWritingToChat = false;

        [Header("DEV")]
        [SerializeField] private bool useLocalServer = true;
        public bool autoLogin = true;
        
        public RendaniaLogLevel logLevel = RendaniaLogLevel.Info;

        [Header("CLIENT")]
        public string clientId;
        public string clientSecret;

        [Header("API")]
        public string twitchAPIUrl = "https://api.twitch.tv/helix/";
        public string localAPIUrl = "http://localhost:8080/mock/";
        public string localServerUrl = "http://localhost:8080/";
        
        
        [Header("CHAT API")]
        public string chatUrl = "irc.twitch.tv";
        public int chatPort = 6667;
        public int maxChattersPerPage = 1000;
        public int secondsToTimeoutChat = 60;
        public long chattersUpdateIntervalMs = 120000;
        public long chattersInitialKickDelay = 480000;
        public float maxReconnectCooldownSec = 60f;

        [Header("CHAT GAME")]
        public int actorsPerTeam = 2;
        public long helpResponseCooldownMs = 10000;
        public long timeToKickInactiveMs = 60000;

        /// <summary>
        /// Each cooldown has a default plus a min and max. The defaults 60 and 20 lie inside 5 to
        /// 600 and 5 to 120.
        /// </summary>
        public int ChatActorCooldownOnDeathDefault = 60;
        public int ChatActorCooldownOnDeathMin = 5;
        public int ChatActorCooldownOnDeathMax = 600;

        public int ChatActionCooldownDefault = 20;
        public int ChatActionCooldownMin = 5;
        public int ChatActionCooldownMax = 120;

        [Header("CHAT COMMANDS")]
        public LocaText helpCommand;
        public LocaText leaveFactionCommand;

        [Header("CHAT TEXTS")]
        public LocaText initialMessage;
        public LocaText actorDisconnectedLabel;
        public LocaText actorInactiveLabel;
        public LocaText chatHelpResponse;
        public LocaText chatHelpResponseOnlyForest;
        public LocaText chatHelpResponseOnlyTown;

        [Header("CHAT FACTIONS")]
        public Twitch.TwitchFactionModel townFaction;
        public Twitch.TwitchFactionModel forestFaction;

        [Header("AUTH")]
        public string twitchAuthUrl = "https://id.twitch.tv/oauth2/authorize";
        public string localAuthUrl = "http://localhost:8080/auth/authorize";
        public string authRedirectURL = "http://localhost:44446/";
        public string[] scopes = new[] { "channel:manage:polls", "channel:read:polls" };
        public string[] localServerScopes = new[] { "channel:manage:polls", "channel:read:polls" };

        public LocaText authWebsiteHeader;
        public LocaText authWebsiteDesc;
        
        [Header("POLLS")]
        public LocaText rewardsPickPollTitle;
        public LocaText blueprintsPickPollTitle;
        public LocaText ordersPickPollTitle;
        public LocaText newcomersPickPollTitle;
        public LocaText caravanPickPollTitle;
        
        public LocaText newcomersPickPollOption;
        public LocaText caravanPickPollOption;
        
        [Header("POLLS CUSTOMIZATION")]
        public int minPollDuration = 15;
        public int maxPollDuration = 120;
        public int minChannelPointsPerVote = 1;
        public int maxChannelPointsPerVote = 5000;

        public bool UseLocalServer => IsDebugMode && useLocalServer;

        /// <summary>
        /// Builds a small HTML page from the two localized auth texts, with the header in bold
        /// above the description, both inserted as they are.
        /// </summary>
        public string GetSuccessHTML()
            => "<html><body>" +
               "<b>" + authWebsiteHeader.Text + "</b>" +
               "<br>" +
               authWebsiteDesc.Text +
               "</body></html>";

        /// <summary>
        /// Plain string concatenation onto the current base URL. The endpoint is appended directly,
        /// so it should not begin with a slash, because the base values already end in one.
        /// </summary>
        public string GetAPIUrl(string endpoint) => GetBaseAPIUrl() + endpoint;

        public string GetAuthUrl()
            => UseLocalServer
                ? localAuthUrl
                : twitchAuthUrl;

        private string GetBaseAPIUrl()
            => UseLocalServer
                ? localAPIUrl
                : twitchAPIUrl;

        public string[] GetScopes()
            => UseLocalServer
                ? localServerScopes
                : scopes;

        /// <summary>
        /// True for Info and every level ordered after it in RendaniaLogLevel.
        /// </summary>
        public bool ShouldLogInfo() => logLevel >= RendaniaLogLevel.Info;
        /// <summary>
        /// Debug logging is on only at the All level.
        /// </summary>
        public bool ShouldLogDebug() => logLevel == RendaniaLogLevel.All;
    }
}
