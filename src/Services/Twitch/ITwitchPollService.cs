using Cysharp.Threading.Tasks;
using Rendania.Model;

namespace Rendania.Services.Twitch {
  /// <summary>
  /// Chat polls for pick choices such as cornerstones; each pick moves through the TwitchPollPhase
  /// states.
  /// </summary>
  public interface ITwitchPollService : IService {
    bool IsPollSystemActive();
    UniTask StartPoolFor(IPickState pick, string[] options);
    bool CanStartPollFor(IPickState pick);
    bool HavePollFor(IPickState pick);
    /// <summary>
    /// index is the position of the option in the options array given when the poll started.
    /// </summary>
    bool CanPick(IPickState pick, int index);
    bool AnyPollActive();
    
    /// <summary>
    /// Checks how long the poll has been active.
    /// </summary>
    /// <param name="pick">Any state with poll mechanism e.g. Cornerstones</param>
    float GetPollProgressFor(IPickState pick);
    TwitchPollPhase GetPhaseFor(IPickState pick);
  }
}
