/*
 * Runs the Twitch OAuth authorization-code login: it opens the authorize page in the browser,
 * waits for a local HTTP listener to receive the redirect carrying the code, then exchanges that
 * code for a token. Token requests, refresh included, go through the shared TwitchRequestsManager
 * queue and are awaited through the request's completion task. Every returned token gets
 * expireDate set to the current UTC time plus its lifetime in seconds. destroyToken is passed to
 * the listener and to the requests.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using Rendania.Model.Configs;
using Rendania.Services.Twitch.Networking;
using UnityEngine;
using UnityEngine.Networking;

namespace Rendania.Services
{
    public class TwitchAuth : Serviceable
    {
        private readonly TwitchRequestsManager requestsManager;
        private readonly CancellationToken destroyToken;
        private TwitchConfig Config => Settings.twitchConfig;

        public TwitchAuth(
            TwitchRequestsManager requestsManager,
            CancellationToken destroyToken)
        {
            this.requestsManager = requestsManager;
            this.destroyToken = destroyToken;
        }

        public async UniTask<TwitchAuthToken> LogIn()
        {
            // The same state string goes into the authorize URL and to the listener, which accepts
            // only a redirect whose state matches it.
            var code = await GetCode(CreateRequestState());
            return await GetTokenFromCode(code);
        }

        private async UniTask<string> GetCode(
            string requestState)
        {
            Log.Info("[TW] Geting code...");
            // Listen starts its server synchronously, while the browser opens only after a frame
            // yield, so the server is already up before the redirect can arrive.
            OpenBrowserNextFrame(requestState).Forget();
            return await new TwitchHttpListener().Listen(
                "code",
                requestState,
                Config.GetSuccessHTML(),
                destroyToken);
        }

        private string CreateRequestState()
        {
            // The state is the current millisecond timestamp, so logins made in different
            // milliseconds get different states.
            return TimeService.Time.ToString();
        }

        private async UniTaskVoid OpenBrowserNextFrame(string requestState)
        {
            await Tasks.Yield(Controller.GetToken());
            Log.Info($"[TW] Open URL: {GetAuthURL(requestState)}");
            Application.OpenURL(GetAuthURL(requestState));
        }

        private string GetAuthURL(
            string requestState)
        {
            // Scopes are joined with '+', the query-string form of a space, and the redirect URI
            // is escaped.
            return Config.twitchAuthUrl
                   + $"?client_id={Config.clientId}"
                   + $"&redirect_uri={UnityWebRequest.EscapeURL(Config.authRedirectURL)}"
                   + $"&state={requestState}"
                   + $"&response_type=code"
                   + $"&scope={string.Join("+", Config.GetScopes())}";
        }

        private async UniTask<TwitchAuthToken> GetTokenFromCode(
            string code)
        {
            Log.Info($"[TW] Get token...");
            var request = new TwitchEmptyPostRequest<TwitchAuthToken>(
                $"https://id.twitch.tv/oauth2/token?client_id={Config.clientId}" +
                $"&client_secret={Config.clientSecret}" +
                $"&code={code}" +
                $"&grant_type=authorization_code" +
                $"&redirect_uri={UnityWebRequest.EscapeURL(Config.authRedirectURL)}",
                destroyToken);

            request.SetHeader("Client-Id", Config.clientId);

            requestsManager.Enqueue(request);
            TwitchAuthToken token = await request.task.Task;
            // Example: secondsToExpire 3600 gives an expireDate one hour after now.
            token.expireDate = TimeService.UtcNow + TimeSpan.FromSeconds(token.secondsToExpire);
            return token;
        }

        public async UniTask<TwitchAuthToken> GetTokenFromRefreshToken(
            string refreshToken)
        {
            Log.Info($"[TW] Get token...");
            var request = new TwitchEmptyPostRequest<TwitchAuthToken>(
                $"https://id.twitch.tv/oauth2/token?client_id={Config.clientId}" +
                $"&client_secret={Config.clientSecret}" +
                $"&refresh_token={refreshToken}" +
                $"&grant_type=refresh_token",
                destroyToken);

            requestsManager.Enqueue(request);
            TwitchAuthToken token = await request.task.Task;
            token.expireDate = TimeService.UtcNow + TimeSpan.FromSeconds(token.secondsToExpire);
            return token;
        }
    }
}
