/*
 * Alerts about payments due in the next season that will not be covered automatically, gated by
 * the upcoming-payment client preference. There is no timer: each slow update recounts the
 * qualifying payments, hides when the count is zero and shows when it is positive. The dismissible
 * alert is held in current.
 */
using Rendania.Model;
using Rendania.Model.State;
using Rendania.Services;
using System.Linq;

#nullable disable
namespace Rendania.Services.Monitors
{
  public class PaymentsMonitor : GameMonitor
  {
    private MonitorAlert current;

    protected override void OnInit()
    {
    }

    protected override bool IsEnabled() => Serviceable.ClientPrefsService.AlertsUpcomingPayment.Value;

    protected override bool ShouldBeActive() => true;

    protected override void OnSlowUpdate()
    {
      this.CheckForHiding();
      this.CheckForShowing();
    }

    private void CheckForHiding()
    {
      if (!this.IsShowing() || !this.ShouldHide())
        return;
      this.HideAlert();
    }

    private void CheckForShowing()
    {
      if (this.IsShowing() || !this.IsEnabled() || !this.ShouldShow())
        return;
      this.ShowAlert(this.CreateAlert());
    }

    private bool ShouldHide() => !this.IsEnabled() || this.CountUpcomingPayments() == 0;

    private int CountUpcomingPayments()
    {
      return Serviceable.StateService.Effects.payments.Count<PaymentState>(new System.Func<PaymentState, bool>(this.ShouldCount));
    }

    /// <summary>
    /// A payment counts only if it is upcoming and not about to be auto-paid.
    /// </summary>
    private bool ShouldCount(PaymentState state) => this.IsUpcoming(state) && !this.WillBeAutoPaid(state);

    private bool IsUpcoming(PaymentState state)
    {
      // Within the same year, a payment is upcoming when it is due in the season after the current
      // one.
      if (state.dueDate.year == Serviceable.CalendarService.Year)
        return state.dueDate.season == Serviceable.CalendarService.Season.GetNext();
      // Covers the change of year: in year 3 during Storm, a payment due in year 4 at Night counts
      // as upcoming.
      return state.dueDate.year == Serviceable.CalendarService.Year + 1 && state.dueDate.season == Season.Night && Serviceable.CalendarService.Season == Season.Storm;
    }

    private bool WillBeAutoPaid(PaymentState state)
    {
      // Auto-payment is assumed only for End-type payments the service can pay now; all others
      // still raise the alert.
      return state.autoPaymentType == AutoPaymentType.End && Serviceable.PaymentsService.CanPay(state);
    }

    private bool ShouldShow() => this.IsEnabled() && this.CountUpcomingPayments() > 0;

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
        severity = this.Config.paymentsSeverity,
        icon = this.Config.paymentsIcon,
        text = this.Config.paymentsAlert.Text,
        description = this.Config.paymentsDescription.Text,
        canBeDismissed = true,
        showTime = this.GetShowTime(),
        clickCallback = alert => this.OnAlertClicked(alert)
      };
    }

    private void OnAlertClicked(MonitorAlert alert)
    {
      // A click opens the payments popup, with no tutorial branch.
      Serviceable.GameBlackboardService.PaymentsPopupRequested.OnNext(true);
    }

    private bool IsShowing() => this.current != null;
  }
}
