/*
 * Poll stages listed from Creating through InProgress and ObtainingResults to Done, with None as
 * the zero default.
 */
namespace Rendania.Services.Twitch {
  public enum TwitchPollPhase {
    None,
    Creating,
    InProgress,
    ObtainingResults,
    Done
  }
}
