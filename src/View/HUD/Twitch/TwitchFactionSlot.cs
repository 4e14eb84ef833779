/*
 * Shows one chat game faction as a header plus one actor slot per actor the chat game service
 * returns for it. The slot is visible only while that faction is enabled in the prefs.
 */
using System.Collections.Generic;
using Rendania.Model.Twitch;
using TMPro;
using UnityEngine;

namespace Rendania.View.HUD.Twitch
{
  public class TwitchFactionSlot : GameMB, ISlot
  {
    [SerializeField] private TMP_Text header;
    [SerializeField] private HorizontalLayout layout;
    [SerializeField] private List<TwitchActorSlot> slots;

    TwitchFactionModel faction;

    public void SetUp(TwitchFactionModel faction)
    {
      this.faction = faction;

      SetUpSlots();
      SetUpHeader();
      SetActive(TwitchPrefsService.IsFactionActive(faction));
    }

    void SetUpSlots()
    {
      int i = 0;
      foreach (var actor in TwitchChatGameService.GetActorsFor(faction))
        this.GetOrCreate(slots, i++).SetUp(actor);

      // The layout is rebuilt with the full slot list before surplus slots are hidden.
      layout.Rebuild(slots);
      this.HideRest(slots, i);
    }

    /// <summary>
    /// The flag passed is the inverse of the localize chat commands pref.
    /// </summary>
    void SetUpHeader() => header.text = GetTextByFlag(faction.displayName.key, !TwitchPrefsService.LocalizeChatCommands.Value);

    void EditorSetUp()
    {
      this.EnsureComponent(header, out header, "Header");
      this.EnsureComponent(layout, out layout, "Slots");
      this.EnsureArray(slots, out slots);
    }
  }
}
