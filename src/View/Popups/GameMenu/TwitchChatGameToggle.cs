/*
 * Shows the chat-game toggle bound to TwitchPrefsService.ChatGameEnabled. Every frame it chooses
 * between showing the button and a chat connection status line.
 */
using TMPro;
using UnityEngine;
using Rendania.Services.Twitch;

namespace Rendania.View.Popups.GameMenu
{
  public class TwitchChatGameToggle : MB
  {
    [SerializeField] ToggleButton toggle;
    [SerializeField] GameObject button;
    [SerializeField] TMP_Text statusText;

    public void SetUp()
    {
      // SetValueAndForceNotify pushes every toggle change to subscribers, even when the value is
      // unchanged.
      toggle.SetUp(TwitchPrefsService.ChatGameEnabled.Value, TwitchPrefsService.ChatGameEnabled.SetValueAndForceNotify);

      // Runs the per-frame check at once so the first frame shows the right state.
      Update();
    }

    void Update()
    {
      ChatConnectionStatus status = TwitchService.GetChatStatus();
      // The button shows when chat is connected or the chat game is off; only an enabled game
      // without a connection shows the status text instead.
      bool isConnected = status is ChatConnectionStatus.Connected || !TwitchPrefsService.ChatGameEnabled.Value;

      button.SetActive(isConnected);
      statusText.SetActive(!isConnected);
      statusText.text = GetStatusText(status);
    }

    string GetStatusText(ChatConnectionStatus status)
    {
      switch (status)
      {
        case ChatConnectionStatus.Connected: return GetText("MenuUI_Options_Twitch_ChatGame_Status_Connecting");
        case ChatConnectionStatus.Connecting: return GetText("MenuUI_Options_Twitch_ChatGame_Status_Connecting");
        case ChatConnectionStatus.Disconnected:
          // While a reconnect is pending, the status shows the remaining seconds rounded to a
          // whole number.
          if (TwitchService.GetTimeToNextChatReonnect() > 0f)
            return GetText("MenuUI_Options_Twitch_ChatGame_Status_Waiting", TwitchService.GetTimeToNextChatReonnect().RoundToInt());
          else
            return GetText("MenuUI_Options_Twitch_ChatGame_Status_Disconnected");
      }
      return GetText("MenuUI_Options_Twitch_ChatGame_Status_Disconnected");
    }

    void EditorSetUp()
    {
      this.EnsureComponent(toggle, out toggle);

      EnsureComponent(button, out button, "Button");
      this.EnsureComponent(statusText, out statusText, "Status");
    }
  }
}
