/*
 * Logs in against a local Twitch server. It first looks up the broadcaster among the server's
 * users, then requests a user token for that broadcaster with the local client's id and secret and
 * the configured scopes. Both requests go through the shared request manager and are cancelled by
 * the destroy token.
 */
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using Rendania.Model.Twitch;
using Rendania.Services.Twitch;
using Rendania.Services.Twitch.Networking;

namespace Rendania.Services.Auth {
    public class TwitchLocalAuth : Serviceable {
        
        readonly TwitchRequestsManager requestsManager;
        readonly CancellationToken destroyToken;

        Model.Configs.TwitchConfig Config => Settings.twitchConfig;

        public TwitchLocalAuth(TwitchRequestsManager requestsManager, CancellationToken destroyToken) {
            this.requestsManager = requestsManager;
            this.destroyToken = destroyToken;
        }

        public async UniTask<TwitchAuthToken> LogIn(LocalClientData localClient) {
            // The broadcaster is fetched first because the token request needs its user id.
            var user = await GetBroadcaster();
            return await GetTokenFor(user, localClient);
        }

        public async UniTask<TwitchUser> GetBroadcaster() {
            Log.Info($"[TW] Get local streamer id...");
            var usersBuilder = new TwitchGetRequest<TwitchResponse<TwitchUser>>($"{Config.localServerUrl}units/users", destroyToken);
            requestsManager.Enqueue(usersBuilder);
            
            var data = await usersBuilder.task.Task;
            // First picks the first partner user and throws when the response holds none.
            return data.data.First(d => d.IsPartner());
        }

        async UniTask<TwitchAuthToken> GetTokenFor(TwitchUser user, LocalClientData localClient) {
            Log.Info($"[TW] Get local server token...");
            var authTokenBuilder = new TwitchEmptyPostRequest<TwitchAuthToken>(
                $"{Config.GetAuthUrl()}?client_id={localClient.id}&client_secret={localClient.secret}&grant_type=user_token&user_id={user.id}&scope={string.Join("+", Config.GetScopes())}",
                destroyToken
            );
            requestsManager.Enqueue(authTokenBuilder);
            var response = await authTokenBuilder.task.Task;
            // Turns the relative lifetime into an absolute UTC time, e.g. 3600 seconds after now,
            // by changing the response object in place.
            response.expireDate = TimeService.UtcNow + System.TimeSpan.FromSeconds(response.secondsToExpire);
            return response;
        }
    }
}
