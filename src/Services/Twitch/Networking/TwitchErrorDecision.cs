/*
 * The two decisions for a Twitch error: retry or log out.
 */
namespace Rendania.Services.Twitch.Networking {
  public enum TwitchErrorDecision {
    Retry,
    Logout
  }
}
