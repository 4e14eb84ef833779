/*
 * Alerts when the settlement has camps but no tree is marked, once at least one order has been
 * completed and the condition has lasted past a configured delay. A timer grows only while camps
 * exist and nothing is marked, and the alert hides as soon as the show condition fails. One alert
 * is held in current.
 */
using Rendania.MapObjects;
using Rendania.Services;
using System.Linq;

#nullable disable
namespace Rendania.Services.Monitors
{
  public class NoTreesMarkedMonitor : GameMonitor
  {
    private MonitorAlert current;
    private float timeWithoutTreesMarked;

    protected override void OnInit()
    {
    }

    protected override bool IsEnabled() => true;

    protected override bool ShouldBeActive()
    {
      return this.ShouldBeActiveForFlags(this.Config.noTreesMarkedForceForFirstTut, this.Config.noTreesMarkedForceForSecondTut) || (float) this.GetWonGamesAmount() < this.Config.noTreesMarkedActiveUntilWinGames;
    }

    protected override void OnSlowUpdate()
    {
      this.UpdateTime();
      this.CheckForHiding();
      this.CheckForShowing();
    }

    private void UpdateTime()
    {
      // Having no camps, or having any marked tree, resets the timer to 0.
      this.timeWithoutTreesMarked = !this.HaveAnyCamps() || this.AnyTreeMarked() ? 0.0f : this.timeWithoutTreesMarked + this.GetSlowDeltaTime();
    }

    private void CheckForHiding()
    {
      if (!this.IsShowing() || !this.ShouldHide())
        return;
      this.HideAlert();
    }

    private void CheckForShowing()
    {
      if (this.IsShowing() || !this.ShouldShow())
        return;
      this.ShowAlert(this.CreateAlert());
    }

    /// <summary>
    /// ShouldShow includes the timer, so marking a single tree resets it and hides the alert in the
    /// same update.
    /// </summary>
    private bool ShouldHide() => !this.IsEnabled() || !this.ShouldShow();

    private bool ShouldShow()
    {
      return this.IsEnabled() && this.IsFirstOrderFinished() && this.timeWithoutTreesMarked > this.Config.noTreesMarkedShowDelay;
    }

    private bool IsFirstOrderFinished()
    {
      // Until the first order is completed the alert can never show, though the timer keeps
      // counting.
      return Serviceable.OrdersService.CountCompletedOrders() >= 1;
    }

    private void ShowAlert(MonitorAlert alert)
    {
      this.current = alert;
      this.AddAlert(alert);
    }

    private void HideAlert()
    {
      this.RemoveAlert(this.current);
      this.current = null;
    }

    private MonitorAlert CreateAlert()
    {
      return new MonitorAlert()
      {
        severity = this.Config.noTreesMarkedSeverity,
        icon = this.Config.noTreesMarkedIcon,
        text = this.Config.noTreesMarkedAlert.Text,
        description = this.Config.noTreesMarkedDescription.Text,
        showTime = this.GetShowTime(),
        clickCallback = alert => this.OnAlertClicked(alert)
      };
    }

    private void OnAlertClicked(MonitorAlert alert)
    {
      // A click only highlights the mark-trees button and has no tutorial branch.
      this.RequestIndicator(MonitorIndicatorLocation.MarkTreesButton);
    }

    private bool IsShowing() => this.current != null;

    private bool AnyTreeMarked()
    {
      // Only the first list in AvailableResources is checked for marked entries.
      return Serviceable.ResourcesService.AvailableResources.Values.First<System.Collections.Generic.List<NaturalResource>>().Count<NaturalResource>(r => r.IsMarked()) > 0;
    }

    private bool HaveAnyCamps()
    {
      return Serviceable.BuildingsService.Camps.Count > 0;
    }
  }
}
