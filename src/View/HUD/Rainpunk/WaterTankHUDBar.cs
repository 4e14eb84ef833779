/*
 * Fills a bar with one water type's remaining amount against its tank capacity, colors the bar
 * with that water, and refreshes it on the slow update. Its tooltip shows the same two counts. A
 * click focuses an extractor for that water, and a modifier click opens the rainpunk wiki topic.
 */
using Rendania.Buildings;
using Rendania.Model;
using Rendania.Services.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD.Rainpunk
{
  public class WaterTankHUDBar : GameMB
  {
    [SerializeField] private Image bar;
    [SerializeField] private Button button;
    [SerializeField] private SimpleTooltipRemoteTrigger trigger;

    WaterModel water;

    void Start()
    {
      StartButtons();
      StartTrigger();
    }

    void StartButtons()
    {
      button.AddCallback(OnClick);
    }

    void StartTrigger()
    {
      trigger.SetUp(GetTooltipHeader, GetTooltipDesc);
    }

    public void SetUp(WaterModel water)
    {
      this.water = water;

      SetUpBar();
      SetUpSlowUpdate(SlowUpdate);
      SetActive(true);
    }

    public void SlowUpdate() => bar.fillAmount = GetBarFillRate();

    void SetUpBar() => bar.color = water.color;

    float GetBarFillRate()
    {
      int left = RainpunkService.CountWaterLeft(water);
      int capacity = RainpunkService.CountTanksCapacity(water);

      // Checked before the zero-capacity case, so water with no tanks still reads full: left 5 and
      // capacity 0 give 1, left 0 and capacity 0 give 0, left 30 and capacity 40 give 0.75.
      if (left > capacity) return 1f;
      if (capacity == 0) return 0f;

      return (float)left / capacity;
    }

    string GetTooltipHeader() => water.displayName.Text;

    string GetTooltipDesc() =>
      GetText("GameUI_RainpunkHUD_TankBar_Tooltip_Desc",
        RainpunkService.CountWaterLeft(water),
        RainpunkService.CountTanksCapacity(water),
        MB.InputService.GetControlDisplayString(MB.InputConfig.InputModifierMore),
        MB.InputService.GetLMBText()
      );

    void OnClick()
    {
      if (MB.InputService.IsTriggering(MB.InputConfig.InputModifierMore))
      {
        MB.BlackboardService.WikiTopicRequested.OnNext(Settings.rainpunkConfig.rainpunkWikiTopic);
        return;
      }

      if (GetMatchingExtractor() != null)
        Focus(GetMatchingExtractor());
    }

    Extractor GetMatchingExtractor()
    {
      // Returns the first extractor whose water type matches; null makes a plain click do nothing.
      foreach (var e in BuildingsService.Extractors.Values)
        if (e.GetWaterType() == water)
          return e;

      return null;
    }

    void Focus(Building building) => GameInputService.Focus(building, true);

    void EditorSetUp()
    {
      this.EnsureComponent(trigger, out trigger);
      this.EnsureComponent(button, out button);
      this.EnsureComponent(bar, out bar, "Fill");
    }
  }
}
