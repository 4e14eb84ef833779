/*
 * Manages the Twitch session: login through a cached, refreshed or newly obtained token (or a
 * local server), the broadcaster lookup, chatter listing, polls and chat. Every API call builds a
 * typed request with bearer and client id headers, hands it to the requests manager created in
 * ExecuteLogIn, and awaits its task. IsLoggedIn and the chat-game preference decide whether a chat
 * reader runs. When a failed request is not retried, the manager calls LogOut.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Cysharp.Threading.Tasks;
using Rendania.Model.Configs;
using Rendania.Model.Twitch;
using UniRx;
using UnityEngine.Assertions;

namespace Rendania.Services.Twitch
{
  public class TwitchService : Service, ITwitchService
  {
    const string tokenPrefsKey = "TwitchToken_v1";

    LocalClientData localClient;
    TwitchChatReader chatReader;
    Networking.TwitchRequestsManager requestsManager;

    public long LastHelpResponse { get; set; }

    public TwitchAuthToken Token { get; private set; }
    public TwitchUser Broadcaster { get; private set; }
    TwitchConfig Config => Serviceable.Settings.twitchConfig;


    protected override IService[] GetDependencies() => new IService[] { Serviceable.TwitchPrefsService };

    protected override async UniTask OnLoading() {
      if (!Config.isActive) {
        return;
      }

      // Auto-login errors are logged, not thrown, so loading completes, and the finally block
      // wires up the chat whether or not login succeeded.
      try {
        await TryInitialLogin();
      } catch (Exception e) {
        Log.Error("[TW] Twitch auto login failed: " + e.Message);
      } finally {
        PrepareChat();
      }
    }

    void PrepareChat() {
      if (Config.UseLocalServer) {
        return;
      }

      // A ReactiveProperty subscription fires at once with the current value, so VerifyChatStatus
      // runs here as well as on each later change.
      IsLoggedIn
          .Subscribe(_ => VerifyChatStatus())
          .AddTo(destroyDisposables);
      Serviceable.TwitchPrefsService.ChatGameEnabled
          .Subscribe(_ => VerifyChatStatus())
          .AddTo(destroyDisposables);
    }

    void VerifyChatStatus() {
      // The reader runs only while both flags are true. For example, logged in with the chat game
      // disabled makes shouldStartChat false, so an active reader is disposed and cleared.
      bool shouldStartChat = IsLoggedIn.Value && Serviceable.TwitchPrefsService.ChatGameEnabled.Value;
      bool isChatActive = chatReader != null;

      if (shouldStartChat && !isChatActive) {
        chatReader = new TwitchChatReader(Broadcaster);
        chatReader.Connect();
        return;
      }

      if (!shouldStartChat && isChatActive) {
        chatReader.Dispose();
        chatReader = null;
      }
    }

    UniTask TryInitialLogin() {
      // A cached token with the AutoLogin preference on, or debug mode with the config flag,
      // starts a login; otherwise loading skips it.
      if (HasTokenInLocalCache() && Serviceable.TwitchPrefsService.AutoLogin.Value) {
        return LogIn();
      } else if (Serviceable.IsDebugMode && Config.autoLogin) {
        return LogIn();
      }

      return UniTask.CompletedTask;
    }

    #region LOGIN

    public UniTask LogIn() {
      // With no token the full login sequence runs; with a token only that token is refreshed.
      // Failures inside these async methods travel in the returned task to the caller.
      try {
        if (Token == null) {
          return ExecuteLogIn();
        } else {
          return RefreshToken();
        }
      } catch (Exception e) {
        Log.Exception(e);
        return UniTask.CompletedTask;
      }
    }

    async UniTask ExecuteLogIn() {
      Assert.IsFalse(HasValidToken());
      Assert.IsNull(requestsManager);

      // The manager must exist before any fetch below, because each one enqueues into it; it calls
      // LogOut when a failure is not retried.
      requestsManager = new Networking.TwitchRequestsManager(destroyDisposables, ErrorTask, LogOut);
      // Order matters here: local auth and GetClientId read localClient, so it is loaded before
      // the token, and the broadcaster request needs Token for its bearer header.
      if (IsLocalServer()) {
        localClient = await GetLocalClient();
      }
      Token = await GetAuthToken();
      if (Config.ShouldLogDebug()) {
        Log.Info("[TW] COMPLETED LOGIN!");
      }

      Broadcaster = await GetBroadcaster();
      Log.Info("[TW] COMPLETED BROADCASTER!. USER: " + Broadcaster.id + " : " + Broadcaster.displayName);

      // Setting this runs the chat check through the subscriptions made in PrepareChat.
      IsLoggedIn.Value = true;
    }

    async UniTask<LocalClientData> GetLocalClient() {
      Log.Info("[TW] Get local client...");
      var request = new Networking.TwitchGetRequest<TwitchResponse<LocalClientData>>(Config.localServerUrl + "units/clients", DestroyToken);
      requestsManager.Enqueue(request);
      return (await request.task.Task).data[0];
    }

    /// <summary>
    /// Clears the session and the cached token, so the next LogIn runs the full sequence with a new
    /// requests manager.
    /// </summary>
    public void LogOut() {
      localClient = null;
      Token = null;
      Broadcaster = null;
      requestsManager = null;
      RemoveTokenFromLocalCache();
      // Disposes the update subscription of the old requests manager along with other destroy
      // subscriptions; the chat wiring among them is made again, so a later login starts the chat.
      ResetDisposables();

      IsLoggedIn.Value = false;
      PrepareChat();

      VerifyChatStatus();
    }

    async UniTask<TwitchAuthToken> GetAuthToken() {
      if (IsLocalServer()) {
        return await GetLocalAuthToken();
      } else {
        return await GetTwitchAuthToken();
      }
    }

    async UniTask<TwitchAuthToken> GetLocalAuthToken() {
      var auth = new Auth.TwitchLocalAuth(requestsManager, DestroyToken);
      return await auth.LogIn(localClient);
    }

    async UniTask<TwitchAuthToken> GetTwitchAuthToken() {
      // A valid cached token is reused as is. A cached token near expiry is refreshed through its
      // refresh token. Only when nothing is cached does the interactive TwitchAuth login run, and
      // its result is saved.
      var token = GetTokenFromCache();
      if (IsValidToken(token)) {
        return token;
      } else if (token != null) {
        return await GetRefreshedToken(token);
      }

      var auth = new TwitchAuth(requestsManager, DestroyToken);
      token = await auth.LogIn();
      SaveTokenToLocalCache(token);
      return token;
    }

    TwitchAuthToken GetTokenFromCache() {
      string rawToken = Serviceable.PrefsService.GetString(tokenPrefsKey, "");
      return JSON.FromJson<TwitchAuthToken>(rawToken);
    }

    bool HasValidToken() => IsValidToken(Token);

    bool HasAnyToken() => Token != null && Token.token.IsNotNone();

    bool IsValidToken(TwitchAuthToken token) {
      // A token is valid only while more than 60 seconds remain. With expireDate 30 seconds after
      // UtcNow, the margin makes it invalid and callers refresh it.
      return token != null && token.token.IsNotNone() && Serviceable.TimeService.UtcNow < token.expireDate - TimeSpan.FromSeconds(60);
    }

    void SaveTokenToLocalCache(TwitchAuthToken token) {
      Serviceable.PrefsService.SetString(tokenPrefsKey, JSON.ToJson(token));
    }

    void RemoveTokenFromLocalCache() {
      Serviceable.PrefsService.DeleteKey(tokenPrefsKey);
    }

    public bool HasTokenInLocalCache() => Serviceable.PrefsService.HasKey(tokenPrefsKey);

    async UniTask<TwitchUser> GetBroadcaster() {
      return await GetUser("");
    }

    async UniTask RefreshToken() {
      var newToken = await GetRefreshedToken(Token);
      Token = newToken;
    }

    UniTask<TwitchAuthToken> GetRefreshedToken(TwitchAuthToken token) {
      if (IsLocalServer()) {
        return GetLocalAuthToken();
      }

      var auth = new TwitchAuth(requestsManager, DestroyToken);
      return auth.GetTokenFromRefreshToken(token.refreshToken);
    }

    public async UniTask ValidateToken() {
      // Called before API calls, so that LogIn refreshes a token within a minute of expiry before
      // the bearer header is built.
      if (!HasValidToken()) {
        await LogIn();
      }
    }

    #endregion

    #region Get User

    async UniTask<TwitchUser> GetUser(string userId) {
      Log.Info("[TW] Get user " + userId + "...");
      var request = new Networking.TwitchGetRequest<TwitchResponse<TwitchUser>>(Config.GetAPIUrl("users"), DestroyToken);
      request.SetHeader("Authorization", GetBearerToken());
      request.SetHeader("Client-Id", GetClientId());
      requestsManager.Enqueue(request);

      var response = await request.task.Task;
      return response.GetFirstData();
    }

    #endregion

    #region Get Chatters

    public async UniTask<List<TwitchChatter>> GetAllChatters() {
      var firstPage = await GetAllChattersPage(null);
      var chatters = firstPage.data;
      // Pages are fetched one after another, each with the previous page's cursor, and added to
      // the first page's list until a page comes back without a cursor.
      while (firstPage.pagination != null && firstPage.pagination.cursor.IsNotNone()) {
        firstPage = await GetAllChattersPage(firstPage.pagination.cursor);
        chatters.AddRange(firstPage.data);
      }

      return chatters;
    }

    async UniTask<TwitchResponse<TwitchChatter>> GetAllChattersPage(string after) {
      await ValidateToken();
      // For broadcaster 123, a page size of 100 and cursor abc, the query is
      // ?broadcaster_id=123&moderator_id=123&first=100&after=abc; the first page leaves out the
      // after part.
      string afterPart = after.IsNotNone() ? "&after=" + after : "";
      var request = new Networking.TwitchGetRequest<TwitchResponse<TwitchChatter>>(
          Config.GetAPIUrl("chat/chatters") +
          "?broadcaster_id=" + Broadcaster.id +
          "&moderator_id=" + Broadcaster.id +
          $"&first={Config.maxChattersPerPage}" +
          afterPart,
          DestroyToken);
      request.SetHeader("Authorization", GetBearerToken());
      request.SetHeader("Client-Id", GetClientId());
      requestsManager.Enqueue(request);

      return await request.task.Task;
    }

    #endregion

    #region Polls

    public async UniTask<TwitchPollData> CreatePoll(string title, string[] options, int secDuration) {
      await ValidateToken();
      Log.Info($"[TW][POLL] Create poll: {title} with {options.Length} options");
      // The poll config is serialised to JSON in the request constructor, so its content is fixed
      // when the request is built.
      var request = new Networking.TwitchPostRequest<TwitchResponse<TwitchPollData>>(Config.GetAPIUrl("polls"), CreatePollConfig(title, options, secDuration), DestroyToken);
      request.SetHeader("Authorization", GetBearerToken());
      request.SetHeader("Client-Id", GetClientId());
      request.SetHeader("Content-Type", "application/json");
      requestsManager.Enqueue(request);

      var response = await request.task.Task;
      return response.GetFirstData();
    }

    TwitchPollConfig CreatePollConfig(string title, string[] options, int secDuration) {
      return new TwitchPollConfig {
        broadcasterId = Broadcaster.id,
        durationSec = secDuration,
        title = title,
        choices = options.Select(o => new TwitchPollOption {
          title = RemoveSpecialCharacters(o)
        }).ToArray(),
      };
    }

    string RemoveSpecialCharacters(string rawText) {
      // Removes periods, commas, semicolons, colons, ! and ?, guillemets, parentheses, double
      // quotes and hyphens. For example, "(Yes!)" becomes "Yes" and "Left-Right" becomes
      // "LeftRight".
      return Regex.Replace(rawText, @"[.,;:!?«»()""\-]", "", RegexOptions.Compiled);
    }

    public async UniTask<TwitchPollData> GetPollStatus(string id) {
      await ValidateToken();
      if (Config.ShouldLogDebug()) {
        Log.Info("[TW][POLL] Get pool " + id + " status...");
      }
      var request = new Networking.TwitchGetRequest<TwitchResponse<TwitchPollData>>(Config.GetAPIUrl("polls?broadcaster_id=" + Broadcaster.id + "&id=" + id), DestroyToken);
      request.SetHeader("Authorization", GetBearerToken());
      request.SetHeader("Client-Id", GetClientId());
      requestsManager.Enqueue(request);

      var response = await request.task.Task;
      return response.GetFirstData();
    }

    public int GetUniqueTwitchId() {
      // Counts 1 through 9999 and then wraps to 0: a stored 9999 becomes 10000, which % 10000
      // turns into 0.
      Serviceable.MetaStateService.Marketing.lastUsedTwitchId += 1;
      Serviceable.MetaStateService.Marketing.lastUsedTwitchId = Serviceable.MetaStateService.Marketing.lastUsedTwitchId % 10000;
      return Serviceable.MetaStateService.Marketing.lastUsedTwitchId;
    }

    #endregion

    string GetBearerToken() => "Bearer " + Token.token;
    string GetClientId() {
      if (IsLocalServer()) {
        return localClient.id;
      }

      return Config.clientId;
    }

    bool IsLocalServer() => Config.UseLocalServer;

    public void WriteToChat(string msg) {
      if (chatReader == null) {
        return;
      }
      chatReader.SendChatMessage(msg);
    }

    public ChatConnectionStatus GetChatStatus() {
      return chatReader?.GetStatus() ?? ChatConnectionStatus.None;
    }

    public float GetTimeToNextChatReonnect() {
      return chatReader?.GetTimeToNextReonnect() ?? 0;
    }

    public override void OnDestroy() {
      base.OnDestroy();

      chatReader?.Dispose();
    }

    public bool IsActive() => Config.isActive && IsLoggedIn.Value;

    /// <summary>
    /// Uses HasAnyToken, so a token that is present but expired still allows polls if the
    /// broadcaster check passes.
    /// </summary>
    public bool CanUsePolls() => HasAnyToken() && Broadcaster.IsAffiliateOrPartner();

    public Subject<StreamMSG> OnChatMSG { get; } = new();
    public ReactiveProperty<bool> IsLoggedIn { get; } = new();
    /// <summary>
    /// Shared with the requests manager, which sets it when a request runs out of attempts and
    /// clears it after the decision.
    /// </summary>
    public ReactiveProperty<Networking.TwitchErrorTask> ErrorTask { get; } = new();
  }
}
