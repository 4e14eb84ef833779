/*
 * Twitch connection contract. Login state, errors and incoming chat messages are pushed through
 * UniRx properties and subjects. Login, token validation, poll creation and status, and the
 * chatter list are asynchronous UniTask calls. LastHelpResponse is the only settable property.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Rendania.Model.Twitch;
using Rendania.Services.Twitch.Networking;
using UniRx;

namespace Rendania.Services.Twitch {
  public interface ITwitchService : IService {
    long LastHelpResponse { get; set; }
    Subject<StreamMSG> OnChatMSG { get; }
    ReactiveProperty<bool> IsLoggedIn { get; }
    ReactiveProperty<TwitchErrorTask> ErrorTask { get; }
    TwitchAuthToken Token { get; }
    TwitchUser Broadcaster { get; }

    bool IsActive();
    bool CanUsePolls();
    void LogOut();
    void WriteToChat(string msg);
    float GetTimeToNextChatReonnect();
    int GetUniqueTwitchId();
    ChatConnectionStatus GetChatStatus();
    UniTask LogIn();
    UniTask ValidateToken();
    UniTask<TwitchPollData> CreatePoll(string title, string[] options, int secDuration);
    UniTask<TwitchPollData> GetPollStatus(string id);
    UniTask<List<TwitchChatter>> GetAllChatters();
  }
}
