/*
 * Once the game is ready, stacks one faction slot per configured faction and follows the chat game
 * service. The HUD is shown only while the chat game is active, and the slots are rebuilt when
 * either faction is toggled. Each added actor is announced as an info news item.
 */
using System.Collections.Generic;
using Rendania.Services;
using Rendania.Services.Monitors;
using UniRx;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Rendania.View.HUD.Twitch
{
  public class TwitchHUD : GameMB
  {
    [SerializeField] private VerticalLayout layout;
    [SerializeField] private List<TwitchFactionSlot> slots;

    void Start() => CallWhenGameReady(SetUp);

    void SetUp()
    {
      SetUpSlots();
      PrepareForEvents();
    }

    void SetUpSlots()
    {
      int i = 0;
      foreach (var faction in MB.Settings.twitchFactions)
        this.GetOrCreate(slots, i++).SetUp(faction);

      layout.Rebuild(slots);
      this.HideRest(slots, i);
    }

    void PrepareForEvents()
    {
      TwitchChatGameService.OnActorAdded
        .Subscribe(OnActorAdded)
        .AddTo(this);

      // Unlike the faction toggles below, this does not skip the current value.
      TwitchChatGameService.IsChatGameActive
        .Subscribe(SetActive)
        .AddTo(this);

      // Rebuilding all slots re-applies each faction's enabled state.
      TwitchPrefsService.ForestFactionEnabled
        .SkipLatestValueOnSubscribe()
        .Subscribe(SetUpSlots)
        .AddTo(this);

      TwitchPrefsService.TownFactionEnabled
        .SkipLatestValueOnSubscribe()
        .Subscribe(SetUpSlots)
        .AddTo(this);
    }

    void OnActorAdded(Model.Twitch.ChatGameActorState actor)
    {
      // The join text is the faction's join news key formatted with the user name.
      NewsService.PublishNews(
        GetText(actor.faction.joinNews.key, actor.user),
        AlertSeverity.Info,
        null
      );
    }

    void EditorSetUp()
    {
      this.EnsureComponent(layout, out layout);
      this.EnsureArray(slots, out slots);
    }
  }
}
