/*
 * Lists traders marked for the wiki as slots and previews the picked one. Each show rebuilds the
 * slots before reselecting.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Model.Trade;
using UnityEngine;

namespace Rendania.View.UI.Wiki {
  public class WikiTradersPanel : WikiCategoryPanel {

    [SerializeField] WikiTraderPreview preview;
    [SerializeField] List<WikiTraderSlot> slots;

    WikiTraderSlot current;

    protected override void OnStart() {
    }

    protected override void OnShow() {
      SetUpSlots();
      EnsureAnyPick();
    }

    void SetUpSlots() {
      var index = 0;
      foreach (var manual in GetTraders()) {
        GetOrCreate(slots, index++).SetUp(manual, Pick);
      }

      HideRest(slots, index);
    }

    static IEnumerable<TraderModel> GetTraders() => Settings.traders
        .Where(t => t.isInWiki)
        .OrderByDescending(MetaConditionsService.IsUnlocked)
        .ThenBy(t => MetaConditionsService.GetUnlockLevel(t) == 0)
        .ThenBy(MetaConditionsService.GetUnlockLevel)
        .ThenBy(b => b.displayName.Text);

    /// <summary>
    /// Picks the first slot on the first show; later shows keep the earlier trader when still listed.
    /// </summary>
    void EnsureAnyPick() {
      var trader = current != null ? current.Trader : null;
      var slot = slots.FirstOrDefault(s => s.gameObject.activeSelf && trader != null && s.Trader == trader)
          ?? slots.First();
      if (current != null)
        current.Unhilight();
      // current is cleared so Pick does not skip a slot equal to it. This makes the preview
      // refresh even when the same trader is kept.
      current = null;
      Pick(slot);
    }

    void Pick(WikiTraderSlot slot) {
      if (slot == current)
        return;
      current?.Unhilight();
      current = slot;
      current.Highlight();
      preview.Show(current.Trader);
    }

    void EditorSetUp() {
      EnsureComponent(preview, out preview, "Content/Preview");
      EnsureArray(slots, out slots);
    }
  }
}
