using System.Collections.Generic;
using Rendania.Model.Twitch;

namespace Rendania.Services.Twitch {
  /// <summary>
  /// Viewer faction membership, keyed by user name.
  /// </summary>
  public interface ITwitchChattersService : IService {
    List<string> GetTeamFor(TwitchFactionModel faction);
    void RegisterTo(string user, TwitchFactionModel faction);
    void Unregister(string user);

    /// <summary>
    /// Checks if the user is registered in the passed faction and active
    /// </summary>
    bool IsInTeam(string user, TwitchFactionModel faction);
    
    /// <summary>
    /// Checks if the user is registered in any faction and active
    /// </summary>
    bool IsInAnyTeam(string user);
  }
}
