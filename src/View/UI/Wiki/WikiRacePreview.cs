/*
 * Fills the wiki detail view for one race: its icon, one slot per need, and text stats such as
 * resolve, break interval and hunger tolerance. Show stores the race first because all three setup
 * steps read it from the field.
 */
using System.Collections.Generic;
using Rendania.Model;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.UI.Wiki {
  public class WikiRacePreview : MB {

    [SerializeField] TMP_Text nameText;
    [SerializeField] TMP_Text descText;
    [SerializeField] TMP_Text baseResolve;
    [SerializeField] TMP_Text breakInterval;
    [SerializeField] TMP_Text resilience;
    [SerializeField] TMP_Text demanding;
    [SerializeField] TMP_Text decadent;
    [SerializeField] TMP_Text hungerTolerance;
    [SerializeField] Image icon;
    [SerializeField] List<NeedPreviewSlot> needsSlots;

    RaceModel Race;

    public void Show(RaceModel Race) {
      this.Race = Race;
      SetUpIcon();
      SetUpSlots();
      SetUpTexts();
    }

    void SetUpIcon() => icon.sprite = Race.icon;

    void SetUpSlots() {
      // i ends as the number of needs and is passed to HideRest as the first slot index left
      // unfilled.
      int i = 0;
      foreach (var need in Race.needs) {
        GetOrCreate(needsSlots, i++).SetUp(need);
      }
      HideRest(needsSlots, i);
    }
    void SetUpTexts() {
      nameText.text = Race.displayName.Text;
      descText.text = Race.GetFullDescription(true, false);
      baseResolve.text = Race.initialResolve.ToString();
      breakInterval.text = RichTextService.GetMinSecTimer(Race.needsInterval);
      resilience.text = Race.resilienceLabel.Text;
      demanding.text = Race.demandingLabel.Text;
      // The decadent value shows the reputation threshold increase as a whole number, so 2.6 shows
      // as 3.
      decadent.text = Race.reputationTresholdIncreasePerReputation.RoundToInt().ToString();
      hungerTolerance.text = Race.hungerTolerance.ToString();
    }

    /// <summary>
    /// Editor helper that finds each reference by its child path under this object, for example the
    /// resolve value at Stats/BaseResolve/Value.
    /// </summary>
    void EditorSetUp() {
      EnsureComponent(nameText, out nameText, "Name");
      EnsureComponent(descText, out descText, "Desc");
      EnsureComponent(baseResolve, out baseResolve, "Stats/BaseResolve/Value");
      EnsureComponent(breakInterval, out breakInterval, "Stats/BreakInterval/Value");
      EnsureComponent(resilience, out resilience, "Stats/Resilience/Value");
      EnsureComponent(demanding, out demanding, "Stats/Demanding/Value");
      EnsureComponent(decadent, out decadent, "Stats/Decadent/Value");
      EnsureComponent(hungerTolerance, out hungerTolerance, "Stats/HungerTolerance/Value");
      EnsureComponent(icon, out icon, "IconParent/Icon");
      EnsureArray(needsSlots, out needsSlots);
    }
  }
}
