/*
 * Watches one villager's alive flag on a quarter-second interval and publishes a critical news
 * alert when the flag turns from alive to dead, but only if both the monitor config and the
 * player's alert preference allow it. The alert links to the building stored as the villager's
 * last work id, if it still exists. As the alert's broadcaster, focusing it opens the villager
 * panel and requests focus on the villager's transform.
 */
using Rendania.Buildings;
using Rendania.Model;
using Rendania.Services;
using Rendania.Services.Monitors;
using UniRx;
using UnityEngine;

namespace Rendania.Characters.Villagers
{
  public class VillagerStateObserver : GameMB, IBroadcaster
  {
    /* FIELDS */

#pragma warning disable 0649
    [SerializeField]
    Villager villager;
#pragma warning restore 0649

    // temporary solution to not spam too much
    float updateDelta = .25f;

    /// <summary>
    /// Starting at true means a villager found dead at the first check also triggers the alert.
    /// </summary>
    bool lastAlive = true;

    /* PROPERTIES */

    VillagerState State => villager.state;

    /* EVENTS */

    void Start()
    {
      // The interval subscription is tied to this component with AddTo, so it ends when the
      // component does.
      MB.RXService.Interval(updateDelta)
        .Subscribe(SlowUpdate)
        .AddTo(this);
    }

    void SlowUpdate(long delta)
    {
      CheckForDeath();
    }

    void CheckForDeath()
    {
      // Reacting only to the change from alive to dead reports each death once rather than every
      // quarter second.
      if (lastAlive && !State.isAlive)
        ShowDeathAlert();

      lastAlive = State.isAlive;
    }

    string GetDeathText()
    {
      return villager.GetLossText();
    }

    string GetDeathDescription()
    {
      return villager.GetLossDescription();
    }

    void ShowDeathAlert()
    {
      if (
        MB.Settings.monitorsConfig.villagerLossActive
        && MB.ClientPrefsService.AlertsVillagerLoss.Value
      )
        GameMB.NewsService.PublishNews(
          GetDeathText(),
          GetDeathDescription(),
          AlertSeverity.Critical,
          MB.Settings.monitorsConfig.villagerLossIcon,
          this.FindLastWorkplace()
        );
    }

    Building FindLastWorkplace()
    {
      // Returns null when the last workplace is no longer in the buildings map.
      if (!GameMB.BuildingsService.Buildings.ContainsKey(State.lastWorkId))
        return null;

      return GameMB.BuildingsService.Buildings[State.lastWorkId];
    }

    /* API */

    public override string ToString()
    {
      return villager.GetDisplayName() + " " + villager.professionModel.displayName.Text;
    }

    void Reset()
    {
      // Unity calls Reset in the editor when the component is added or reset; it fills in the
      // villager reference.
      this.EnsureComponent(villager, out villager);
    }

    void IBroadcaster.Focus()
    {
      // Alerts can be focused after this object is gone; the guard keeps Focus from reaching a
      // destroyed villager.
      if (Destroyed)
        return;

      Characters.UI.VillagerPanel.Instance.Show(villager);
      GameMB.GameBlackboardService.OnFocusTransformRequested.OnNext(villager.transform);
    }

    void IBroadcaster.Dismiss() { }
  }
}
