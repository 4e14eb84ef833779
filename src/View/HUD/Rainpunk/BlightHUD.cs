/*
 * Shows predicted blight corruption as a percentage and turns its panel into a shortcut. A plain
 * click focuses a blight post, or asks for the blight post build category if none exists. A
 * modifier click stops every workshop engine with a requested level above zero. The whole HUD
 * deactivates when blight is not active.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Rendania.Buildings;

namespace Rendania.View.HUD.Rainpunk
{
  public class BlightHUD : GameMB
  {
    [SerializeField] private TMP_Text corruptionText;
    [SerializeField] private Button corruptionButton;

    void Start()
    {
      StartButtons();
      CallWhenGameReady(SetUp);
    }

    void StartButtons()
    {
      corruptionButton.AddCallback(() => OnCorruptionClicked());
    }

    void SetUp()
    {
      if (!ConditionsService.IsBlightActive())
      {
        SetActive(false);
        return;
      }

      // Only reached when blight is active, so the text is refreshed only then.
      SetUpSlowUpdate(UpdateCorruptionText);
    }

    void UpdateCorruptionText()
    {
      corruptionText.text = TextsService.GetPercentage(BlightService.GetPredictedPercentageCorruption().RoundToPerc());
    }

    void OnCorruptionClicked()
    {
      // A modifier click skips the normal click sound, because StopAllEngines plays its own sound.
      if ((MB.InputService.IsTriggering(MB.InputConfig.InputModifierMore)))
      {
        StopAllEngines();
        return;
      }

      PlayRegularClickSound();

      if (BuildingsService.BlightPosts.Count == 0)
      {
        GameBlackboardService.BuildingsCategoryRequested.OnNext(Settings.blightConfig.blightPostCategory);
        return;
      }

      // Picks the first post the dictionary yields.
      Focus(BuildingsService.BlightPosts.Values.First());
    }

    void StopAllEngines()
    {
      int i = 0;
      foreach (var w in BuildingsService.Workshops.Values)
      foreach (var e in w.state.engines)
      {
        // Counts only engines actually stopped: requested levels 2, 0 and 1 stop two engines and
        // play the stop sound; if every level is already 0, the failed click plays.
        if (e.requestedLevel <= 0) continue;

        e.requestedLevel = 0;
        i++;
      }

      SoundsManager.PlaySoundEffect(i > 0 ? MB.Sounds.RainpunkStopButton : MB.Sounds.FailedClick);
    }

    void Focus(Building building) => GameInputService.Focus(building, true);

    void EditorSetUp()
    {
      this.EnsureComponent(corruptionButton, out corruptionButton, "CorruptionPanel");
      this.EnsureComponent(corruptionText, out corruptionText, "CorruptionPanel/Counter");
    }
  }
}
