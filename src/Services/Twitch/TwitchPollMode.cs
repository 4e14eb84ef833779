/*
 * Poll modes Inactive, Automatic and Button, with Inactive as the zero default.
 */
namespace Rendania.Services.Twitch {
  public enum TwitchPollMode {
    Inactive,
    Automatic,
    Button
  }
}
