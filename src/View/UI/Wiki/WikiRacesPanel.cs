/*
 * Lists all races as wiki slots, ordered by unlock level and then by their order value, and shows
 * the picked race in the preview. Each show refills the slots and, if nothing is picked yet, picks
 * the first slot.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rendania.View.UI.Wiki {
  public class WikiRacesPanel : WikiCategoryPanel {

    [SerializeField] WikiRacePreview preview;
    [SerializeField] List<WikiRaceSlot> slots;

    WikiRaceSlot current;

    protected override void OnStart() { }

    protected override void OnShow() {
      SetUpSlots();
      EnsureAnyPick();
    }

    void SetUpSlots() {
      var index = 0;
      foreach (var race in GetOrderedRaces()) {
        GetOrCreate(slots, index++).SetUp(race, Pick);
      }
      HideRest(slots, index);
    }

    IEnumerable<Model.RaceModel> GetOrderedRaces() => Settings.Races
        .OrderBy(r => MetaConditionsService.GetUnlockLevel(r))
        .ThenBy(r => r.order);

    void EnsureAnyPick() {
      if (current == null)
        Pick(slots.First());
    }

    void Pick(WikiRaceSlot slot) {
      // Picking the current slot again does nothing. Otherwise the old slot is unhighlighted
      // before the new one is highlighted and previewed.
      if (slot == current)
        return;
      current?.Unhilight();
      current = slot;
      current.Highlight();
      preview.Show(current.Race);
    }

    void EditorSetUp() {
      EnsureComponent(preview, out preview, "Content/Preview");
      EnsureArray(slots, out slots);
    }
  }
}
