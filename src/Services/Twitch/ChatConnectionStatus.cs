/*
 * Chat connection states, with None as the default zero value.
 */
namespace Rendania.Services.Twitch {
  public enum ChatConnectionStatus {
    None,
    Connecting,
    Connected,
    Disconnected
  }
}
