/*
 * Minimal chat contract that exposes only whether chat is active.
 */
namespace Rendania.Services.Twitch {
  public interface ITwitchChatService : IService {
    bool IsChatActive();
  }
}
