/*
 * Wiki list entry for one race. SetUp stores the race and the click callback, then activates and
 * fills the slot. The overrides take the icon, unlock state and unlock level from the stored race,
 * so SetUp must run first. A click passes the slot itself to the callback.
 */
using System;
using Rendania.Model;
using Sirenix.Utilities;
using UnityEngine;

namespace Rendania.View.UI.Wiki {
  public class WikiRaceSlot : WikiSlot {

    RaceModel race;
    Action<WikiRaceSlot> callback;

    public RaceModel Race => race;

    public void SetUp(RaceModel race, Action<WikiRaceSlot> callback) {
      this.race = race;
      this.callback = callback;
      SetActive(true);
      SetUpText(race.displayName.Text);
      SetUpSlot();
      SetAsLast();
    }

    protected override Sprite GetIcon() => race.icon;
    protected override bool IsUnlocked() => MetaConditionsService.IsUnlocked(race);
    protected override int GetUnlockLevel() => MetaConditionsService.GetUnlockLevel(race);
    protected override void OnClick() => callback.Invoke(this);
  }
}
