/*
 * Shows one water tank bar per water type in settings, reusing or creating bars and hiding any
 * extra. In the first two tutorials the HUD deactivates instead.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rendania.View.HUD.Rainpunk
{
  public class RainpunkHUD : GameMB
  {
    [SerializeField] private List<WaterTankHUDBar> bars;

    void Start() => CallWhenGameReady(SetUp);

    void SetUp()
    {
      if (TutorialService.IsFirstTutorial(Biome) || TutorialService.IsSecondTutorial(Biome))
      {
        SetActive(false);
        return;
      }

      SetUpBars();
    }

    void SetUpBars()
    {
      int i = 0;
      foreach (var water in MB.Settings.Waters)
        this.GetOrCreate(bars, i++).SetUp(water);

      this.HideRest(bars, i);
    }

    void EditorSetUp()
    {
      this.EnsureArray(bars, out bars);
    }
  }
}
